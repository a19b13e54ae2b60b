// Stand-in for a MongoDB server's value handling: field paths, index key values, copies and display of BSON values.
'use strict';

const BSON = require('bson');
const { DESERIALIZE_OPTIONS } = require('./wire');

/**
 * True for a plain JavaScript object (a BSON embedded document), false for arrays, dates, regular
 * expressions and BSON value classes such as ObjectId.
 */
function isPlainObject(value) {
    if (value === null || typeof value !== 'object') {
        return false;
    }
    const prototype = Object.getPrototypeOf(value);
    return prototype === Object.prototype || prototype === null;
}

/**
 * True when value is an object whose first field name starts with '$', such as { $gt: 5 }.
 */
function isOperatorObject(value) {
    if (!isPlainObject(value)) {
        return false;
    }
    const keys = Object.keys(value);
    return keys.length > 0 && keys[0].startsWith('$');
}

/**
 * Values of a dotted path in a document, following arrays the way an index does: an array on the
 * way yields the path's value in each element, and an array at the end yields each element.
 * A path that leads nowhere yields a single null.
 */
function indexValuesAtPath(doc, path) {
    const parts = path.split('.');
    const results = [];
    const walk = (value, index) => {
        if (index === parts.length) {
            if (Array.isArray(value)) {
                if (value.length === 0) {
                    results.push(undefined);
                } else {
                    value.forEach((element) => results.push(element));
                }
            } else {
                results.push(value);
            }
            return;
        }
        if (Array.isArray(value)) {
            const position = /^\d+$/.test(parts[index]) ? Number(parts[index]) : -1;
            if (position >= 0) {
                walk(value[position], index + 1);
            } else {
                value.forEach((element) => walk(element, index));
            }
            return;
        }
        if (isPlainObject(value) && Object.prototype.hasOwnProperty.call(value, parts[index])) {
            walk(value[parts[index]], index + 1);
            return;
        }
        results.push(undefined);
    };
    walk(doc, 0);
    return results.length > 0 ? results : [undefined];
}

/**
 * A string that is equal for two values exactly when MongoDB treats them as the same index key:
 * numbers of any type compare by value, missing and null are the same.
 */
function canonical(value) {
    if (value === undefined || value === null) {
        return 'null';
    }
    switch (typeof value) {
        case 'number':
            return 'n:' + (Object.is(value, -0) ? 0 : value);
        case 'bigint':
            return 'n:' + value.toString();
        case 'string':
            return 's:' + JSON.stringify(value);
        case 'boolean':
            return 'b:' + value;
        default:
            break;
    }
    if (value instanceof Date) {
        return 'd:' + value.getTime();
    }
    if (value instanceof RegExp) {
        return 'r:' + value.toString();
    }
    if (Array.isArray(value)) {
        return '[' + value.map(canonical).join(',') + ']';
    }
    if (value._bsontype === 'ObjectId') {
        return 'o:' + value.toHexString();
    }
    if (value._bsontype === 'Long' || value._bsontype === 'Int32' || value._bsontype === 'Double') {
        return 'n:' + Number(value.valueOf ? value.valueOf() : value.toString());
    }
    if (value._bsontype) {
        return value._bsontype + ':' + BSON.EJSON.stringify({ v: value }, { relaxed: false });
    }
    return '{' + Object.keys(value).map((key) => JSON.stringify(key) + ':' + canonical(value[key])).join(',') + '}';
}

/**
 * A value written the way the server prints it in messages, e.g. "abc" or ObjectId('...').
 */
function display(value) {
    if (value === undefined || value === null) {
        return 'null';
    }
    if (typeof value === 'string') {
        return JSON.stringify(value);
    }
    if (typeof value === 'number' || typeof value === 'boolean') {
        return String(value);
    }
    if (value instanceof Date) {
        return 'new Date(' + value.getTime() + ')';
    }
    if (value._bsontype === 'ObjectId') {
        return "ObjectId('" + value.toHexString() + "')";
    }
    if (Array.isArray(value)) {
        return '[ ' + value.map(display).join(', ') + ' ]';
    }
    if (isPlainObject(value)) {
        if (Object.keys(value).length === 0) {
            return '{}';
        }
        return '{ ' + Object.keys(value).map((key) => key + ': ' + display(value[key])).join(', ') + ' }';
    }
    return BSON.EJSON.stringify(value);
}

/**
 * Sets a dotted path in a plain object, creating the embedded documents on the way.
 */
function setPath(target, path, value) {
    const parts = path.split('.');
    let current = target;
    for (let i = 0; i < parts.length - 1; i++) {
        if (!isPlainObject(current[parts[i]])) {
            current[parts[i]] = {};
        }
        current = current[parts[i]];
    }
    current[parts[parts.length - 1]] = value;
}

/** Encodes a document to BSON bytes. */
function toBytes(doc) {
    return Buffer.from(BSON.serialize(doc));
}

/** Decodes BSON bytes with the same options as incoming documents. */
function fromBytes(bytes) {
    return BSON.deserialize(bytes, DESERIALIZE_OPTIONS);
}

/** A deep copy of a document, made through BSON so every BSON type survives. */
function copy(doc) {
    return fromBytes(toBytes(doc));
}

module.exports = {
    isPlainObject,
    isOperatorObject,
    indexValuesAtPath,
    canonical,
    display,
    setPath,
    toBytes,
    fromBytes,
    copy
};
