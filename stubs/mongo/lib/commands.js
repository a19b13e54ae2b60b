// Stand-in for a MongoDB server's command layer: the handshake, query, write, index and collection commands the C# driver sends.
'use strict';

const mingo = require('mingo');
const { ObjectId, Long } = require('bson');
const { ErrorCodes, CommandError } = require('./errors');
const { isPlainObject, isOperatorObject, canonical, setPath, toBytes, copy, indexValuesAtPath } = require('./values');

/** The server version this stand-in reports; its wire version range matches it. */
const SERVER_VERSION = '7.0.0';
const MAX_WIRE_VERSION = 21;
const MAX_BSON_OBJECT_SIZE = 16 * 1024 * 1024;
const MAX_MESSAGE_SIZE = 48000000;
const MAX_WRITE_BATCH_SIZE = 100000;

const startTime = Date.now();

/**
 * Runs one command document against the store.
 * @param {object} command the command body (its first field names the command).
 * @param {object} context { store, cursors, dbName, connectionId, address }.
 * @returns {object} the reply document.
 */
function runCommand(command, context) {
    const name = Object.keys(command)[0];
    const handler = name !== undefined && Object.prototype.hasOwnProperty.call(handlers, name) ? handlers[name] : undefined;
    try {
        if (!handler) {
            throw new CommandError(ErrorCodes.CommandNotFound, "no such command: '" + name + "'");
        }
        if (typeof context.dbName !== 'string' || context.dbName.length === 0) {
            throw new CommandError(ErrorCodes.InvalidNamespace, 'a command needs a database ($db)');
        }
        return handler(command, context, name);
    } catch (error) {
        return toErrorReply(error);
    }
}

function toErrorReply(error) {
    if (error instanceof CommandError) {
        return error.toReply();
    }
    return new CommandError(ErrorCodes.BadValue, error && error.message ? error.message : String(error)).toReply();
}

/** A CommandError for any error thrown while a statement runs. */
function asCommandError(error) {
    if (error instanceof CommandError) {
        return error;
    }
    return new CommandError(ErrorCodes.BadValue, error && error.message ? error.message : String(error));
}

// ---------------------------------------------------------------- handshake and server state

function hello(command, context, name) {
    const reply = {};
    if (name === 'hello') {
        reply.isWritablePrimary = true;
    } else {
        reply.ismaster = true;
    }
    return Object.assign(reply, {
        helloOk: true,
        maxBsonObjectSize: MAX_BSON_OBJECT_SIZE,
        maxMessageSizeBytes: MAX_MESSAGE_SIZE,
        maxWriteBatchSize: MAX_WRITE_BATCH_SIZE,
        localTime: new Date(),
        logicalSessionTimeoutMinutes: 30,
        connectionId: context.connectionId,
        minWireVersion: 0,
        maxWireVersion: MAX_WIRE_VERSION,
        readOnly: false,
        ok: 1
    });
}

function buildInfo() {
    return {
        version: SERVER_VERSION,
        gitVersion: 'stand-in',
        versionArray: SERVER_VERSION.split('.').map(Number).concat([0]),
        bits: 64,
        debug: false,
        maxBsonObjectSize: MAX_BSON_OBJECT_SIZE,
        storageEngines: ['inMemory'],
        ok: 1
    };
}

function ok() {
    return { ok: 1 };
}

function getLastError() {
    return { n: 0, err: null, ok: 1 };
}

function whatsmyuri(command, context) {
    return { you: context.address, ok: 1 };
}

function connectionStatus() {
    return { authInfo: { authenticatedUsers: [], authenticatedUserRoles: [] }, ok: 1 };
}

function serverStatus(command, context) {
    return {
        host: context.host,
        version: SERVER_VERSION,
        process: 'mongod',
        uptime: (Date.now() - startTime) / 1000,
        localTime: new Date(),
        ok: 1
    };
}

function listDatabases(command, context) {
    const databases = [];
    let totalSize = 0;
    for (const database of context.store.databases.values()) {
        if (database.collections.size === 0) {
            continue;
        }
        let size = 0;
        for (const collection of database.collections.values()) {
            size += collection.docs.reduce((total, doc) => total + toBytes(doc).length, 0);
        }
        totalSize += size;
        databases.push(command.nameOnly ? { name: database.name } : { name: database.name, sizeOnDisk: size, empty: size === 0 });
    }
    const filtered = command.filter ? mingo.find(databases, command.filter).all() : databases;
    return { databases: filtered, totalSize, totalSizeMb: Math.floor(totalSize / (1024 * 1024)), ok: 1 };
}

function dropDatabase(command, context) {
    context.store.databases.delete(context.dbName);
    return { dropped: context.dbName, ok: 1 };
}

// ---------------------------------------------------------------- queries

/**
 * Documents of a collection matching filter, sorted, then skip and limit applied.
 */
function query(collection, filter, sort, skip, limit) {
    if (!collection) {
        return [];
    }
    let results = collection.find(filter);
    if (sort && Object.keys(sort).length > 0) {
        const natural = sort.$natural;
        const fieldSort = Object.assign({}, sort);
        delete fieldSort.$natural;
        if (Object.keys(fieldSort).length > 0) {
            results = mingo.find(results, {}).sort(fieldSort).all();
        } else if (natural < 0) {
            results = results.reverse();
        }
    }
    const start = skip > 0 ? skip : 0;
    return limit > 0 ? results.slice(start, start + limit) : results.slice(start);
}

function project(results, projection) {
    if (!projection || Object.keys(projection).length === 0) {
        return results;
    }
    return mingo.find(results, {}, projection).all();
}

function find(command, context) {
    const name = command.find;
    const collection = context.store.collection(context.dbName, name);
    let limit = toInteger(command.limit, 0);
    let singleBatch = command.singleBatch === true;
    if (limit < 0) {
        limit = -limit;
        singleBatch = true;
    }
    const results = project(query(collection, command.filter, command.sort, toInteger(command.skip, 0), limit), command.projection);
    const cursor = context.cursors.open(context.dbName + '.' + name, results, optionalInteger(command.batchSize), singleBatch);
    return { cursor, ok: 1 };
}

function getMore(command, context) {
    const batch = context.cursors.more(command.getMore, optionalInteger(command.batchSize));
    if (!batch) {
        throw new CommandError(ErrorCodes.CursorNotFound, 'cursor id ' + command.getMore + ' not found');
    }
    return { cursor: batch, ok: 1 };
}

function killCursors(command, context) {
    const killed = [];
    const notFound = [];
    for (const id of command.cursors || []) {
        (context.cursors.kill(id) ? killed : notFound).push(Long.fromNumber(Number(id)));
    }
    return { cursorsKilled: killed, cursorsNotFound: notFound, cursorsAlive: [], cursorsUnknown: [], ok: 1 };
}

function count(command, context) {
    const collection = context.store.collection(context.dbName, command.count);
    const limit = Math.abs(toInteger(command.limit, 0));
    return { n: query(collection, command.query, null, toInteger(command.skip, 0), limit).length, ok: 1 };
}

function distinct(command, context) {
    const collection = context.store.collection(context.dbName, command.distinct);
    const seen = new Set();
    const values = [];
    for (const doc of query(collection, command.query, null, 0, 0)) {
        for (const value of indexValuesAtPath(doc, command.key)) {
            if (value === undefined) {
                continue;
            }
            const key = canonical(value);
            if (!seen.has(key)) {
                seen.add(key);
                values.push(value);
            }
        }
    }
    return { values, ok: 1 };
}

function aggregate(command, context) {
    if (typeof command.aggregate !== 'string') {
        throw new CommandError(ErrorCodes.InvalidNamespace, 'this server only aggregates over a collection');
    }
    if (command.explain) {
        throw new CommandError(ErrorCodes.IllegalOperation, 'explain is not supported by this server');
    }
    const pipeline = Array.isArray(command.pipeline) ? command.pipeline.slice() : [];
    let out = null;
    if (pipeline.length > 0) {
        const last = pipeline[pipeline.length - 1];
        if (last.$out !== undefined) {
            out = typeof last.$out === 'string' ? { db: context.dbName, coll: last.$out } : last.$out;
            pipeline.pop();
        } else if (last.$merge !== undefined) {
            throw new CommandError(ErrorCodes.IllegalOperation, '$merge is not supported by this server');
        }
    }
    const collection = context.store.collection(context.dbName, command.aggregate);
    const source = collection ? collection.docs.slice() : [];
    const results = pipeline.length > 0 ? new mingo.Aggregator(pipeline).run(source) : source;
    const ns = context.dbName + '.' + command.aggregate;
    const batchSize = command.cursor ? optionalInteger(command.cursor.batchSize) : undefined;
    if (out) {
        const target = context.store.collectionForWrite(out.db || context.dbName, out.coll);
        target.replaceAll(results.map(copy));
        return { cursor: context.cursors.open(ns, [], batchSize, true), ok: 1 };
    }
    return { cursor: context.cursors.open(ns, results, batchSize, false), ok: 1 };
}

// ---------------------------------------------------------------- writes

/**
 * Runs write statements one by one; ordered stops at the first failed statement.
 * @returns {object[]} writeErrors.
 */
function runStatements(statements, ordered, runOne) {
    const writeErrors = [];
    for (let index = 0; index < statements.length; index++) {
        try {
            runOne(statements[index], index);
        } catch (error) {
            writeErrors.push(asCommandError(error).toWriteError(index));
            if (ordered) {
                break;
            }
        }
    }
    return writeErrors;
}

function withWriteErrors(reply, writeErrors) {
    if (writeErrors.length > 0) {
        reply.writeErrors = writeErrors;
    }
    return reply;
}

function insert(command, context) {
    const documents = command.documents || [];
    const collection = context.store.collectionForWrite(context.dbName, command.insert);
    let n = 0;
    const writeErrors = runStatements(documents, command.ordered !== false, (doc) => {
        if (!isPlainObject(doc)) {
            throw new CommandError(ErrorCodes.TypeMismatch, 'a document to insert must be an object');
        }
        if (Array.isArray(doc._id) || doc._id instanceof RegExp) {
            throw new CommandError(ErrorCodes.BadValue, "can't use an array or regex for _id");
        }
        collection.insert(doc);
        n++;
    });
    return withWriteErrors({ n, ok: 1 }, writeErrors);
}

function update(command, context) {
    const dbName = context.dbName;
    const name = command.update;
    let matched = 0;
    let modified = 0;
    const upserted = [];
    const writeErrors = runStatements(command.updates || [], command.ordered !== false, (statement, index) => {
        const filter = statement.q || {};
        const modifier = statement.u;
        const isReplacement = isPlainObject(modifier) && !Object.keys(modifier).some((key) => key.startsWith('$'));
        if (statement.multi && isReplacement) {
            throw new CommandError(ErrorCodes.FailedToParse, 'multi update is not supported for replacement-style update');
        }
        const collection = context.store.collection(dbName, name);
        let targets = collection ? collection.find(filter) : [];
        if (!statement.multi) {
            targets = targets.slice(0, 1);
        }
        for (const target of targets) {
            const result = applyUpdate(target, modifier, statement.arrayFilters, filter, false);
            if (!toBytes(target).equals(toBytes(result))) {
                collection.replace(target, result);
                modified++;
            }
            matched++;
        }
        if (targets.length === 0 && statement.upsert) {
            const seed = seedFromFilter(filter);
            let result = applyUpdate(seed, modifier, statement.arrayFilters, filter, true);
            if (result._id === undefined) {
                result = Object.assign({ _id: new ObjectId() }, result);
            }
            const stored = context.store.collectionForWrite(dbName, name).insert(result);
            upserted.push({ index, _id: stored._id });
        }
    });
    const reply = { n: matched + upserted.length, nModified: modified };
    if (upserted.length > 0) {
        reply.upserted = upserted;
    }
    withWriteErrors(reply, writeErrors);
    reply.ok = 1;
    return reply;
}

/**
 * The document an update makes of doc: a replacement keeps _id, operators are applied by mingo
 * ($setOnInsert only when inserting), a pipeline runs its stages. The result is a detached copy.
 */
function applyUpdate(doc, modifier, arrayFilters, filter, inserting) {
    let result;
    if (Array.isArray(modifier)) {
        const documents = [copy(doc)];
        mingo.updateOne(documents, {}, modifier);
        result = documents[0];
    } else if (!isPlainObject(modifier)) {
        throw new CommandError(ErrorCodes.FailedToParse, 'Update argument must be either an object or an array');
    } else {
        const keys = Object.keys(modifier);
        const operators = keys.filter((key) => key.startsWith('$'));
        if (operators.length === 0) {
            result = {};
            if (doc._id !== undefined) {
                result._id = doc._id;
            } else if (modifier._id !== undefined) {
                result._id = modifier._id;
            }
            for (const key of keys) {
                if (key !== '_id') {
                    result[key] = modifier[key];
                }
            }
            if (modifier._id !== undefined && canonical(modifier._id) !== canonical(result._id)) {
                throw immutableId();
            }
            result = copy(result);
        } else {
            if (operators.length !== keys.length) {
                const field = keys.find((key) => !key.startsWith('$'));
                throw new CommandError(ErrorCodes.FailedToParse, "Unknown modifier: " + field + ". Expected a valid update modifier or pipeline-style update specified as an array");
            }
            const operations = {};
            for (const operator of operators) {
                if (operator === '$setOnInsert') {
                    if (inserting) {
                        operations.$set = Object.assign(operations.$set || {}, modifier.$setOnInsert);
                    }
                } else if (operator === '$set') {
                    operations.$set = Object.assign(operations.$set || {}, modifier.$set);
                } else {
                    operations[operator] = modifier[operator];
                }
            }
            if (!inserting) {
                removeUnchangedIdOrThrow(operations, doc);
            }
            result = copy(doc);
            if (Object.keys(operations).length > 0) {
                try {
                    mingo.update(result, operations, arrayFilters, inserting ? undefined : filter);
                } catch (error) {
                    throw new CommandError(ErrorCodes.FailedToParse, error.message);
                }
            }
            result = copy(result);
        }
    }
    if (!inserting && canonical(result._id) !== canonical(doc._id)) {
        throw immutableId();
    }
    return result;
}

/**
 * Refuses operators that would change _id of a stored document; a $set of _id to its current
 * value is dropped as it changes nothing.
 */
function removeUnchangedIdOrThrow(operations, doc) {
    for (const operator of Object.keys(operations)) {
        const fields = operations[operator];
        if (!isPlainObject(fields)) {
            continue;
        }
        for (const path of Object.keys(fields)) {
            if (path !== '_id' && !path.startsWith('_id.')) {
                continue;
            }
            if (operator === '$set' && path === '_id' && canonical(fields[path]) === canonical(doc._id)) {
                delete fields[path];
                continue;
            }
            throw immutableId();
        }
        if (Object.keys(fields).length === 0) {
            delete operations[operator];
        }
    }
}

function immutableId() {
    return new CommandError(ErrorCodes.ImmutableField,
        "Performing an update on the path '_id' would modify the immutable field '_id'");
}

/**
 * The document an upsert starts from: the equality conditions of the filter (plain values and
 * $eq, also inside $and), with _id first.
 */
function seedFromFilter(filter) {
    const seed = {};
    const collect = (condition) => {
        if (!isPlainObject(condition)) {
            return;
        }
        for (const key of Object.keys(condition)) {
            const value = condition[key];
            if (key === '$and' && Array.isArray(value)) {
                value.forEach(collect);
            } else if (key.startsWith('$')) {
                continue;
            } else if (isOperatorObject(value)) {
                if (Object.prototype.hasOwnProperty.call(value, '$eq')) {
                    setPath(seed, key, value.$eq);
                }
            } else if (!(value instanceof RegExp)) {
                setPath(seed, key, value);
            }
        }
    };
    collect(filter);
    if (seed._id !== undefined) {
        const id = seed._id;
        delete seed._id;
        return Object.assign({ _id: id }, seed);
    }
    return seed;
}

function deleteCommand(command, context) {
    let n = 0;
    const writeErrors = runStatements(command.deletes || [], command.ordered !== false, (statement) => {
        const collection = context.store.collection(context.dbName, command.delete);
        if (!collection) {
            return;
        }
        let targets = collection.find(statement.q || {});
        if (statement.limit === 1) {
            targets = targets.slice(0, 1);
        }
        targets.forEach((doc) => collection.remove(doc));
        n += targets.length;
    });
    return withWriteErrors({ n, ok: 1 }, writeErrors);
}

// ---------------------------------------------------------------- indexes and collections

function createIndexes(command, context) {
    const existed = context.store.collection(context.dbName, command.createIndexes) !== undefined;
    const collection = context.store.collectionForWrite(context.dbName, command.createIndexes);
    const before = collection.indexes.length;
    const created = [];
    try {
        for (const spec of command.indexes || []) {
            if (collection.createIndex(spec)) {
                created.push(spec.name);
            }
        }
    } catch (error) {
        created.forEach((name) => collection.dropIndex(name));
        throw error;
    }
    const reply = {
        numIndexesBefore: before,
        numIndexesAfter: collection.indexes.length,
        createdCollectionAutomatically: !existed
    };
    if (created.length === 0) {
        reply.note = 'all indexes already exist';
    }
    reply.ok = 1;
    return reply;
}

function dropIndexes(command, context) {
    const collection = context.store.collection(context.dbName, command.dropIndexes);
    if (!collection) {
        throw new CommandError(ErrorCodes.NamespaceNotFound, 'ns not found ' + context.dbName + '.' + command.dropIndexes);
    }
    const before = collection.indexes.length;
    const target = command.index;
    if (target === '*') {
        collection.indexes.filter((index) => index.name !== '_id_').forEach((index) => collection.dropIndex(index.name));
    } else if (typeof target === 'string') {
        collection.dropIndex(target);
    } else if (Array.isArray(target)) {
        target.forEach((name) => {
            if (!collection.indexNamed(name)) {
                throw new CommandError(ErrorCodes.IndexNotFound, 'index not found with name [' + name + ']');
            }
        });
        target.forEach((name) => collection.dropIndex(name));
    } else if (isPlainObject(target)) {
        const index = collection.indexes.find((candidate) => canonical(candidate.spec.key) === canonical(target));
        if (!index) {
            throw new CommandError(ErrorCodes.IndexNotFound, "can't find index with key: " + JSON.stringify(target));
        }
        collection.dropIndex(index.name);
    } else {
        throw new CommandError(ErrorCodes.TypeMismatch, 'dropIndexes needs an index name, names or a key pattern');
    }
    return { nIndexesWas: before, ok: 1 };
}

function listIndexes(command, context) {
    const collection = context.store.collection(context.dbName, command.listIndexes);
    if (!collection) {
        throw new CommandError(ErrorCodes.NamespaceNotFound, 'ns does not exist: ' + context.dbName + '.' + command.listIndexes);
    }
    const specs = collection.indexes.map((index) => copy(index.spec));
    const batchSize = command.cursor ? optionalInteger(command.cursor.batchSize) : undefined;
    return { cursor: context.cursors.open(context.dbName + '.$cmd.listIndexes.' + command.listIndexes, specs, batchSize, false), ok: 1 };
}

function listCollections(command, context) {
    const database = context.store.databases.get(context.dbName);
    let infos = [];
    if (database) {
        infos = Array.from(database.collections.values()).map((collection) => ({
            name: collection.name,
            type: 'collection',
            options: copy(collection.options),
            info: { readOnly: false, uuid: collection.uuid },
            idIndex: { v: 2, key: { _id: 1 }, name: '_id_' }
        }));
    }
    if (command.filter && Object.keys(command.filter).length > 0) {
        infos = mingo.find(infos, command.filter).all();
    }
    if (command.nameOnly) {
        infos = infos.map((info) => ({ name: info.name, type: info.type }));
    }
    const batchSize = command.cursor ? optionalInteger(command.cursor.batchSize) : undefined;
    return { cursor: context.cursors.open(context.dbName + '.$cmd.listCollections', infos, batchSize, false), ok: 1 };
}

function drop(command, context) {
    const dropped = context.store.dropCollection(context.dbName, command.drop);
    if (!dropped) {
        return { ok: 1 };
    }
    return { nIndexesWas: dropped.indexes.length, ns: dropped.ns, ok: 1 };
}

const GENERIC_FIELDS = new Set(['$db', 'lsid', '$clusterTime', '$readPreference', 'writeConcern', 'readConcern', 'comment', 'maxTimeMS', 'apiVersion', 'apiStrict', 'apiDeprecationErrors', 'txnNumber', 'autocommit', 'startTransaction']);

function create(command, context) {
    const options = {};
    for (const key of Object.keys(command)) {
        if (key !== 'create' && !GENERIC_FIELDS.has(key)) {
            options[key] = command[key];
        }
    }
    context.store.createCollection(context.dbName, command.create, options);
    return { ok: 1 };
}

function renameCollection(command, context) {
    if (context.dbName !== 'admin') {
        throw new CommandError(ErrorCodes.IllegalOperation, 'renameCollection may only be run against the admin database.');
    }
    const from = splitNamespace(command.renameCollection);
    const to = splitNamespace(command.to);
    context.store.renameCollection(from.db, from.coll, to.db, to.coll, command.dropTarget === true);
    return { ok: 1 };
}

function splitNamespace(ns) {
    if (typeof ns !== 'string' || ns.indexOf('.') <= 0) {
        throw new CommandError(ErrorCodes.InvalidNamespace, 'Invalid namespace specified: ' + ns);
    }
    const dot = ns.indexOf('.');
    return { db: ns.substring(0, dot), coll: ns.substring(dot + 1) };
}

// ---------------------------------------------------------------- helpers

function toInteger(value, fallback) {
    if (value === undefined || value === null) {
        return fallback;
    }
    const number = Number(value);
    return Number.isFinite(number) ? Math.trunc(number) : fallback;
}

function optionalInteger(value) {
    return value === undefined || value === null ? undefined : toInteger(value, undefined);
}

const handlers = {
    hello,
    isMaster: hello,
    ismaster: hello,
    buildInfo,
    buildinfo: buildInfo,
    ping: ok,
    endSessions: ok,
    killSessions: ok,
    killAllSessions: ok,
    refreshSessions: ok,
    getLastError,
    getlasterror: getLastError,
    whatsmyuri,
    connectionStatus,
    serverStatus,
    listDatabases,
    dropDatabase,
    find,
    getMore,
    killCursors,
    count,
    distinct,
    aggregate,
    insert,
    update,
    delete: deleteCommand,
    createIndexes,
    dropIndexes,
    deleteIndexes: (command, context) => dropIndexes(Object.assign({ dropIndexes: command.deleteIndexes }, command), context),
    listIndexes,
    listCollections,
    drop,
    create,
    renameCollection
};

module.exports = { runCommand, MAX_MESSAGE_SIZE };
