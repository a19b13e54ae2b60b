// Stand-in for a MongoDB server's cursor manager: result sets handed out in batches through getMore, ended by killCursors.
'use strict';

const BSON = require('bson');

/** Default number of documents in a first batch when the client gives no batchSize. */
const DEFAULT_FIRST_BATCH = 101;

/** Bytes a batch may hold, leaving room in the reply for the cursor fields. */
const MAX_BATCH_BYTES = 16 * 1024 * 1024 - 16 * 1024;

/**
 * Open cursors of the server by id.
 */
class CursorManager {
    constructor() {
        this._cursors = new Map();
        this._nextId = 1000 + Math.floor(Math.random() * 1000000);
    }

    /**
     * The cursor document of a first reply: up to batchSize documents of results, and a cursor id
     * that getMore continues with (0 when everything was sent or singleBatch is set).
     */
    open(ns, results, batchSize, singleBatch) {
        const size = batchSize === undefined || batchSize === null ? DEFAULT_FIRST_BATCH : batchSize;
        const batch = takeBatch(results, 0, size);
        let id = 0;
        if (!singleBatch && batch.length < results.length) {
            id = this._nextId++;
            this._cursors.set(String(id), { ns, results, position: batch.length });
        }
        return { firstBatch: batch, id: BSON.Long.fromNumber(id), ns };
    }

    /** Whether a cursor with this id is open. */
    has(id) {
        return this._cursors.has(String(Number(id)));
    }

    /** The namespace of an open cursor. */
    namespaceOf(id) {
        const cursor = this._cursors.get(String(Number(id)));
        return cursor ? cursor.ns : undefined;
    }

    /**
     * The next batch of an open cursor; the cursor closes when its last document is sent.
     * @returns {{nextBatch: object[], id: Long, ns: string}|null} null when no such cursor.
     */
    more(id, batchSize) {
        const key = String(Number(id));
        const cursor = this._cursors.get(key);
        if (!cursor) {
            return null;
        }
        const size = batchSize === undefined || batchSize === null || batchSize <= 0 ? Infinity : batchSize;
        const batch = takeBatch(cursor.results, cursor.position, size);
        cursor.position += batch.length;
        let nextId = Number(id);
        if (cursor.position >= cursor.results.length) {
            this._cursors.delete(key);
            nextId = 0;
        }
        return { nextBatch: batch, id: BSON.Long.fromNumber(nextId), ns: cursor.ns };
    }

    /** Closes a cursor; returns whether it was open. */
    kill(id) {
        return this._cursors.delete(String(Number(id)));
    }
}

/**
 * Up to count documents of results from start, fewer when they would pass the batch byte limit
 * (always at least one document when any is left).
 */
function takeBatch(results, start, count) {
    const batch = [];
    let bytes = 0;
    for (let i = start; i < results.length && batch.length < count; i++) {
        const size = BSON.calculateObjectSize(results[i]);
        if (batch.length > 0 && bytes + size > MAX_BATCH_BYTES) {
            break;
        }
        batch.push(results[i]);
        bytes += size;
    }
    return batch;
}

module.exports = { CursorManager };
