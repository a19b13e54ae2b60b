// Stand-in for a MongoDB server's storage: in-memory databases, collections, their documents and indexes (unique keys enforced).
'use strict';

const mingo = require('mingo');
const { ObjectId, UUID } = require('bson');
const { ErrorCodes, CommandError } = require('./errors');
const { canonical, display, indexValuesAtPath } = require('./values');

const ID_INDEX_NAME = '_id_';

/**
 * One index of a collection: its description as listIndexes shows it and, when it is unique, the
 * map from key to the document holding that key.
 */
class Index {
    constructor(spec) {
        this.spec = spec;
        this.fields = Object.keys(spec.key);
        this.unique = spec.unique === true || spec.name === ID_INDEX_NAME;
        this.sparse = spec.sparse === true;
        this.partialQuery = spec.partialFilterExpression ? new mingo.Query(spec.partialFilterExpression) : null;
        this.entries = new Map();
    }

    get name() {
        return this.spec.name;
    }

    /**
     * The keys a document has in this index, each as { id, values }; none when the document is
     * left out by the partial filter or, for a sparse index, has none of the fields.
     */
    keysOf(doc) {
        if (this.partialQuery && !this.partialQuery.test(doc)) {
            return [];
        }
        const perField = this.fields.map((field) => indexValuesAtPath(doc, field));
        if (this.sparse && perField.every((values) => values.every((value) => value === undefined))) {
            return [];
        }
        let combinations = [[]];
        for (const values of perField) {
            const next = [];
            for (const combination of combinations) {
                for (const value of values) {
                    next.push(combination.concat([value]));
                }
            }
            combinations = next;
        }
        const keys = new Map();
        for (const combination of combinations) {
            const id = combination.map(canonical).join('|');
            if (!keys.has(id)) {
                keys.set(id, { id, values: combination });
            }
        }
        return Array.from(keys.values());
    }

    /**
     * The first key of doc already held by another document, or null.
     */
    findConflict(doc) {
        if (!this.unique) {
            return null;
        }
        for (const key of this.keysOf(doc)) {
            const holder = this.entries.get(key.id);
            if (holder !== undefined && holder !== doc) {
                return key;
            }
        }
        return null;
    }

    add(doc) {
        if (!this.unique) {
            return;
        }
        for (const key of this.keysOf(doc)) {
            this.entries.set(key.id, doc);
        }
    }

    remove(doc) {
        if (!this.unique) {
            return;
        }
        for (const key of this.keysOf(doc)) {
            if (this.entries.get(key.id) === doc) {
                this.entries.delete(key.id);
            }
        }
    }
}

/**
 * A collection: documents in insertion order plus its indexes.
 */
class Collection {
    constructor(database, name, options) {
        this.database = database;
        this.name = name;
        this.options = options || {};
        this.uuid = new UUID();
        this.docs = [];
        this.indexes = [new Index({ v: 2, key: { _id: 1 }, name: ID_INDEX_NAME })];
    }

    get ns() {
        return this.database.name + '.' + this.name;
    }

    /** Documents that match a query filter, in storage order. */
    find(filter) {
        if (!filter || Object.keys(filter).length === 0) {
            return this.docs.slice();
        }
        const query = new mingo.Query(filter);
        return this.docs.filter((doc) => query.test(doc));
    }

    /**
     * Adds a document, giving it an ObjectId _id (as its first field) when it has none.
     * Throws a duplicate-key CommandError when a unique index already holds one of its keys.
     * @returns the stored document.
     */
    insert(doc) {
        let stored = doc;
        if (stored._id === undefined) {
            stored = Object.assign({ _id: new ObjectId() }, doc);
        }
        this._checkUnique(stored);
        this.docs.push(stored);
        this.indexes.forEach((index) => index.add(stored));
        return stored;
    }

    /**
     * Puts replacement in the place of current, keeping the unique indexes consistent; on a
     * duplicate key nothing changes and the error is thrown.
     */
    replace(current, replacement) {
        const position = this.docs.indexOf(current);
        if (position < 0) {
            throw new CommandError(ErrorCodes.InternalError, 'document to replace is no longer stored');
        }
        this.indexes.forEach((index) => index.remove(current));
        try {
            this._checkUnique(replacement);
        } catch (error) {
            this.indexes.forEach((index) => index.add(current));
            throw error;
        }
        this.docs[position] = replacement;
        this.indexes.forEach((index) => index.add(replacement));
    }

    /** Removes a stored document. */
    remove(doc) {
        const position = this.docs.indexOf(doc);
        if (position >= 0) {
            this.docs.splice(position, 1);
            this.indexes.forEach((index) => index.remove(doc));
        }
    }

    /** Replaces all documents, as $out does; indexes stay and are checked. */
    replaceAll(docs) {
        const previous = this.docs;
        this.docs = [];
        this.indexes.forEach((index) => index.entries.clear());
        try {
            docs.forEach((doc) => this.insert(doc));
        } catch (error) {
            this.docs = previous;
            this._rebuildIndexes();
            throw error;
        }
    }

    /** The index with this name, or undefined. */
    indexNamed(name) {
        return this.indexes.find((index) => index.name === name);
    }

    /**
     * Creates an index from its spec (key, name, unique, sparse, partialFilterExpression).
     * @returns true when created, false when an identical index already exists.
     */
    createIndex(spec) {
        if (!spec || typeof spec.key !== 'object' || Object.keys(spec.key).length === 0) {
            throw new CommandError(ErrorCodes.BadValue, 'Index key pattern must be a non-empty object');
        }
        if (typeof spec.name !== 'string' || spec.name.length === 0) {
            throw new CommandError(ErrorCodes.BadValue, 'Index name must be a non-empty string');
        }
        const stored = { v: 2, key: spec.key, name: spec.name };
        for (const option of ['unique', 'sparse', 'partialFilterExpression', 'expireAfterSeconds', 'collation', 'hidden']) {
            if (spec[option] !== undefined && spec[option] !== false) {
                stored[option] = spec[option];
            }
        }
        const sameName = this.indexNamed(spec.name);
        if (sameName) {
            if (canonical(sameName.spec.key) !== canonical(stored.key)) {
                throw new CommandError(ErrorCodes.IndexKeySpecsConflict,
                    'An existing index has the same name as the requested index. When index names are not specified, they are auto generated and can cause conflicts. Please refer to our documentation. Requested index: '
                    + display(stored) + ', existing index: ' + display(sameName.spec));
            }
            if (optionsOf(sameName.spec) !== optionsOf(stored)) {
                throw new CommandError(ErrorCodes.IndexOptionsConflict,
                    'An equivalent index already exists with the same name but different options. Requested index: '
                    + display(stored) + ', existing index: ' + display(sameName.spec));
            }
            return false;
        }
        const sameKey = this.indexes.find((index) => canonical(index.spec.key) === canonical(stored.key)
            && canonical(index.spec.partialFilterExpression) === canonical(stored.partialFilterExpression));
        if (sameKey) {
            throw new CommandError(ErrorCodes.IndexOptionsConflict,
                'Index already exists with a different name: ' + sameKey.name);
        }
        const index = new Index(stored);
        for (const doc of this.docs) {
            const conflict = index.findConflict(doc);
            if (conflict) {
                throw duplicateKeyError(this, index, conflict);
            }
            index.add(doc);
        }
        this.indexes.push(index);
        return true;
    }

    /** Drops an index by name; the _id index cannot be dropped. */
    dropIndex(name) {
        if (name === ID_INDEX_NAME) {
            throw new CommandError(ErrorCodes.InvalidOptions, 'cannot drop _id index');
        }
        const position = this.indexes.findIndex((index) => index.name === name);
        if (position < 0) {
            throw new CommandError(ErrorCodes.IndexNotFound, 'index not found with name [' + name + ']');
        }
        this.indexes.splice(position, 1);
    }

    _checkUnique(doc) {
        for (const index of this.indexes) {
            const conflict = index.findConflict(doc);
            if (conflict) {
                throw duplicateKeyError(this, index, conflict);
            }
        }
    }

    _rebuildIndexes() {
        this.indexes.forEach((index) => {
            index.entries.clear();
            this.docs.forEach((doc) => index.add(doc));
        });
    }
}

function optionsOf(spec) {
    return canonical({
        unique: spec.unique === true,
        sparse: spec.sparse === true,
        partialFilterExpression: spec.partialFilterExpression,
        expireAfterSeconds: spec.expireAfterSeconds
    });
}

/**
 * The E11000 error for a key of index already held by another document.
 */
function duplicateKeyError(collection, index, key) {
    const keyPattern = index.spec.key;
    const keyValue = {};
    index.fields.forEach((field, position) => {
        const value = key.values[position];
        keyValue[field] = value === undefined ? null : value;
    });
    const shown = index.fields.map((field) => field + ': ' + display(keyValue[field])).join(', ');
    return new CommandError(ErrorCodes.DuplicateKey,
        'E11000 duplicate key error collection: ' + collection.ns + ' index: ' + index.name + ' dup key: { ' + shown + ' }',
        { keyPattern, keyValue });
}

/**
 * A database: its collections by name.
 */
class Database {
    constructor(name) {
        this.name = name;
        this.collections = new Map();
    }
}

/**
 * All databases of the server.
 */
class Store {
    constructor() {
        this.databases = new Map();
    }

    /** The database, created when missing. */
    database(name) {
        validateDatabaseName(name);
        let database = this.databases.get(name);
        if (!database) {
            database = new Database(name);
            this.databases.set(name, database);
        }
        return database;
    }

    /** The collection, or undefined when it does not exist. */
    collection(dbName, name) {
        const database = this.databases.get(dbName);
        return database ? database.collections.get(name) : undefined;
    }

    /** The collection, created (implicitly, as writes do) when missing. */
    collectionForWrite(dbName, name) {
        const existing = this.collection(dbName, name);
        return existing || this.createCollection(dbName, name, {});
    }

    /** Creates a collection; fails with NamespaceExists when it is already there. */
    createCollection(dbName, name, options) {
        validateCollectionName(name);
        const database = this.database(dbName);
        if (database.collections.has(name)) {
            throw new CommandError(ErrorCodes.NamespaceExists, 'Collection ' + dbName + '.' + name + ' already exists.');
        }
        const collection = new Collection(database, name, options);
        database.collections.set(name, collection);
        return collection;
    }

    /** Drops a collection; returns it, or undefined when it did not exist. */
    dropCollection(dbName, name) {
        const collection = this.collection(dbName, name);
        if (collection) {
            collection.database.collections.delete(name);
        }
        return collection;
    }

    /**
     * Renames (and possibly moves) a collection; the target must not exist unless dropTarget.
     */
    renameCollection(fromDb, fromName, toDb, toName, dropTarget) {
        const source = this.collection(fromDb, fromName);
        if (!source) {
            throw new CommandError(ErrorCodes.NamespaceNotFound, 'Source collection ' + fromDb + '.' + fromName + ' does not exist');
        }
        validateCollectionName(toName);
        if (fromDb === toDb && fromName === toName) {
            throw new CommandError(ErrorCodes.IllegalOperation, "Can't rename a collection to itself");
        }
        const target = this.collection(toDb, toName);
        if (target) {
            if (!dropTarget) {
                throw new CommandError(ErrorCodes.NamespaceExists, 'target namespace exists');
            }
            this.dropCollection(toDb, toName);
        }
        source.database.collections.delete(fromName);
        const database = this.database(toDb);
        source.database = database;
        source.name = toName;
        database.collections.set(toName, source);
    }
}

function validateDatabaseName(name) {
    if (typeof name !== 'string' || name.length === 0 || /[/\\. "$]/.test(name)) {
        throw new CommandError(ErrorCodes.InvalidNamespace, 'Invalid database name: ' + name);
    }
}

function validateCollectionName(name) {
    if (typeof name !== 'string' || name.length === 0 || name.includes('$') || name.includes('\0')) {
        throw new CommandError(ErrorCodes.InvalidNamespace, 'Invalid collection name: ' + name);
    }
}

module.exports = { Store, Collection, Database, ID_INDEX_NAME };
