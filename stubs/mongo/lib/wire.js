// Stand-in for a MongoDB server's wire protocol layer: message framing, OP_MSG, and the legacy OP_QUERY/OP_REPLY handshake.
'use strict';

const BSON = require('bson');

/** Operation codes of the MongoDB wire protocol used here. */
const OpCode = Object.freeze({
    REPLY: 1,
    QUERY: 2004,
    COMPRESSED: 2012,
    MSG: 2013
});

/** OP_MSG flag bits. */
const MsgFlags = Object.freeze({
    CHECKSUM_PRESENT: 1 << 0,
    MORE_TO_COME: 1 << 1,
    EXHAUST_ALLOWED: 1 << 16
});

/** Options for decoding documents that arrive from the client. */
const DESERIALIZE_OPTIONS = Object.freeze({
    promoteLongs: true,
    promoteValues: true,
    promoteBuffers: false,
    bsonRegExp: false
});

const HEADER_SIZE = 16;

/**
 * Error raised when a message cannot be understood at the protocol level.
 */
class ProtocolError extends Error {
}

/**
 * Reads a NUL-terminated string starting at offset.
 * @returns {{value: string, next: number}} the string and the offset after its terminator.
 */
function readCString(buffer, offset) {
    const end = buffer.indexOf(0, offset);
    if (end < 0) {
        throw new ProtocolError('unterminated cstring');
    }
    return { value: buffer.toString('utf8', offset, end), next: end + 1 };
}

/**
 * Decodes one BSON document starting at offset.
 * @returns {{doc: object, next: number}} the document and the offset after it.
 */
function readDocument(buffer, offset) {
    const size = buffer.readInt32LE(offset);
    if (size < 5 || offset + size > buffer.length) {
        throw new ProtocolError('invalid BSON document length ' + size);
    }
    const doc = BSON.deserialize(buffer.subarray(offset, offset + size), DESERIALIZE_OPTIONS);
    return { doc, next: offset + size };
}

/**
 * Parses a complete message (header included) into a request object:
 * { opCode, requestId, flags, command, db, legacy, moreToCome }.
 * For OP_MSG, document sequences (kind 1 sections) are merged into the command body under their
 * identifier, which is how the driver sends insert documents, update and delete statements.
 */
function parseMessage(buffer) {
    const requestId = buffer.readInt32LE(4);
    const opCode = buffer.readInt32LE(12);

    if (opCode === OpCode.MSG) {
        const flags = buffer.readUInt32LE(HEADER_SIZE);
        const end = buffer.length - ((flags & MsgFlags.CHECKSUM_PRESENT) ? 4 : 0);
        let offset = HEADER_SIZE + 4;
        let body = null;
        const sequences = [];
        while (offset < end) {
            const kind = buffer[offset];
            offset += 1;
            if (kind === 0) {
                const read = readDocument(buffer, offset);
                body = read.doc;
                offset = read.next;
            } else if (kind === 1) {
                const sectionSize = buffer.readInt32LE(offset);
                const sectionEnd = offset + sectionSize;
                const identifier = readCString(buffer, offset + 4);
                offset = identifier.next;
                const docs = [];
                while (offset < sectionEnd) {
                    const read = readDocument(buffer, offset);
                    docs.push(read.doc);
                    offset = read.next;
                }
                sequences.push({ identifier: identifier.value, docs });
            } else {
                throw new ProtocolError('unknown OP_MSG section kind ' + kind);
            }
        }
        if (body === null) {
            throw new ProtocolError('OP_MSG without a body section');
        }
        for (const sequence of sequences) {
            body[sequence.identifier] = (body[sequence.identifier] || []).concat(sequence.docs);
        }
        return {
            opCode,
            requestId,
            flags,
            command: body,
            db: body.$db,
            legacy: false,
            moreToCome: (flags & MsgFlags.MORE_TO_COME) !== 0
        };
    }

    if (opCode === OpCode.QUERY) {
        const flags = buffer.readInt32LE(HEADER_SIZE);
        const collectionName = readCString(buffer, HEADER_SIZE + 4);
        // numberToSkip and numberToReturn follow the name; commands ignore them.
        const query = readDocument(buffer, collectionName.next + 8);
        let command = query.doc;
        if (command.$query && typeof command.$query === 'object') {
            command = command.$query;
        } else if (command.query && typeof command.query === 'object' && Object.keys(command)[0] === 'query') {
            command = command.query;
        }
        const dot = collectionName.value.indexOf('.');
        const db = dot < 0 ? collectionName.value : collectionName.value.substring(0, dot);
        const target = dot < 0 ? '' : collectionName.value.substring(dot + 1);
        return {
            opCode,
            requestId,
            flags,
            command,
            db,
            legacy: true,
            legacyTarget: target,
            moreToCome: false
        };
    }

    throw new ProtocolError('unsupported opCode ' + opCode);
}

/**
 * Builds a message header followed by the given body buffers.
 */
function frame(responseTo, opCode, parts) {
    const bodyLength = parts.reduce((total, part) => total + part.length, 0);
    const header = Buffer.alloc(HEADER_SIZE);
    header.writeInt32LE(HEADER_SIZE + bodyLength, 0);
    header.writeInt32LE(nextResponseId(), 4);
    header.writeInt32LE(responseTo, 8);
    header.writeInt32LE(opCode, 12);
    return Buffer.concat([header, ...parts]);
}

let responseCounter = 0;

function nextResponseId() {
    responseCounter = (responseCounter + 1) & 0x7fffffff;
    return responseCounter;
}

/**
 * Encodes an OP_MSG reply with a single body section.
 */
function encodeMsgReply(responseTo, doc) {
    const flags = Buffer.alloc(4);
    flags.writeUInt32LE(0, 0);
    const kind = Buffer.from([0]);
    const body = Buffer.from(BSON.serialize(doc));
    return frame(responseTo, OpCode.MSG, [flags, kind, body]);
}

/**
 * Encodes an OP_REPLY carrying one document, the answer to a legacy OP_QUERY command.
 * queryFailure sets the QueryFailure flag, used when the query itself could not run.
 */
function encodeLegacyReply(responseTo, doc, queryFailure) {
    const fields = Buffer.alloc(20);
    fields.writeInt32LE(queryFailure ? 2 : 0, 0);
    fields.writeBigInt64LE(0n, 4);
    fields.writeInt32LE(0, 12);
    fields.writeInt32LE(1, 16);
    const body = Buffer.from(BSON.serialize(doc));
    return frame(responseTo, OpCode.REPLY, [fields, body]);
}

/**
 * Splits a byte stream into complete messages. Feed it chunks; it calls onMessage for each
 * complete message buffer (header included).
 */
class MessageReader {
    constructor(onMessage, maxMessageSize) {
        this._onMessage = onMessage;
        this._maxMessageSize = maxMessageSize;
        this._chunks = [];
        this._buffered = 0;
        this._expected = 0;
    }

    push(chunk) {
        this._chunks.push(chunk);
        this._buffered += chunk.length;
        for (;;) {
            if (this._expected === 0) {
                if (this._buffered < 4) {
                    return;
                }
                if (this._chunks[0].length < 4) {
                    this._chunks = [Buffer.concat(this._chunks, this._buffered)];
                }
                const length = this._chunks[0].readInt32LE(0);
                if (length < HEADER_SIZE || length > this._maxMessageSize) {
                    throw new ProtocolError('invalid message length ' + length);
                }
                this._expected = length;
            }
            // Chunks are joined only once the whole message is there.
            if (this._buffered < this._expected) {
                return;
            }
            const buffer = this._chunks.length === 1 ? this._chunks[0] : Buffer.concat(this._chunks, this._buffered);
            const message = buffer.subarray(0, this._expected);
            const rest = buffer.subarray(this._expected);
            this._chunks = rest.length > 0 ? [rest] : [];
            this._buffered = rest.length;
            this._expected = 0;
            this._onMessage(message);
        }
    }
}

module.exports = {
    OpCode,
    MsgFlags,
    DESERIALIZE_OPTIONS,
    ProtocolError,
    parseMessage,
    encodeMsgReply,
    encodeLegacyReply,
    MessageReader
};
