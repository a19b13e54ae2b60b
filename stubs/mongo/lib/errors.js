// Stand-in for MongoDB server error codes: the command errors this server returns.
'use strict';

/** Server error codes with their code names, as a MongoDB server reports them. */
const ErrorCodes = Object.freeze({
    InternalError: 1,
    BadValue: 2,
    FailedToParse: 9,
    TypeMismatch: 14,
    IllegalOperation: 20,
    NamespaceNotFound: 26,
    IndexNotFound: 27,
    CursorNotFound: 43,
    NamespaceExists: 48,
    CommandNotFound: 59,
    ImmutableField: 66,
    InvalidOptions: 72,
    InvalidNamespace: 73,
    IndexOptionsConflict: 85,
    IndexKeySpecsConflict: 86,
    DuplicateKey: 11000
});

const codeNames = new Map(Object.entries(ErrorCodes).map(([name, code]) => [code, name]));

/**
 * An error that becomes a command reply with ok: 0 (or a write error, for write statements).
 */
class CommandError extends Error {
    /**
     * @param {number} code one of ErrorCodes.
     * @param {string} message the errmsg text.
     * @param {object} [extra] more fields for the reply (keyPattern, keyValue, ...).
     */
    constructor(code, message, extra) {
        super(message);
        this.code = code;
        this.codeName = codeNames.get(code) || 'UnknownError';
        this.extra = extra || {};
    }

    /** The reply document of a failed command. */
    toReply() {
        return Object.assign({ ok: 0, errmsg: this.message, code: this.code, codeName: this.codeName }, this.extra);
    }

    /** The writeErrors entry of a failed write statement at index. */
    toWriteError(index) {
        return Object.assign({ index, code: this.code, errmsg: this.message }, this.extra);
    }
}

module.exports = { ErrorCodes, CommandError };
