// Stand-in for a MongoDB server (mongod): an in-memory server on 127.0.0.1 speaking the wire protocol MongoDB.Driver 2.30 uses.
//
// Start: node stubs/mongo/server.js PORT   (PORT 0 picks a free port; the line printed at start names it)
// The bson package encodes and decodes documents; the mingo package matches queries, sorts,
// projects, aggregates and applies update operators. Data lives in memory and is gone when the
// process ends. Set MONGO_STANDIN_VERBOSE=1 to log each command to stderr.
'use strict';

const net = require('net');
const { Store } = require('./lib/store');
const { CursorManager } = require('./lib/cursors');
const { runCommand, MAX_MESSAGE_SIZE } = require('./lib/commands');
const { ProtocolError, parseMessage, encodeMsgReply, encodeLegacyReply, MessageReader } = require('./lib/wire');

const HOST = '127.0.0.1';

/**
 * Starts the server on the given port.
 * @returns {Promise<net.Server>} the listening server.
 */
function start(port, options) {
    const verbose = Boolean(options && options.verbose);
    const store = new Store();
    const cursors = new CursorManager();
    let connectionCounter = 0;

    const server = net.createServer((socket) => {
        const connectionId = ++connectionCounter;
        const address = socket.remoteAddress + ':' + socket.remotePort;
        socket.setNoDelay(true);

        const reader = new MessageReader((message) => {
            const request = parseMessage(message);
            const context = {
                store,
                cursors,
                dbName: request.db,
                connectionId,
                address,
                host: HOST + ':' + server.address().port
            };
            if (request.legacy && request.legacyTarget !== '$cmd') {
                const failure = { $err: 'legacy OP_QUERY is only supported for commands', code: 352, ok: 0 };
                socket.write(encodeLegacyReply(request.requestId, failure, true));
                return;
            }
            const reply = runCommand(request.command, context);
            if (verbose) {
                const name = Object.keys(request.command)[0];
                process.stderr.write('[mongo] #' + connectionId + (request.legacy ? ' OP_QUERY ' : ' ') + request.db + '.' + name
                    + ' -> ' + (reply.ok ? 'ok' : 'error ' + reply.code + ' ' + reply.errmsg)
                    + (reply.writeErrors ? ' writeErrors ' + reply.writeErrors.length : '') + '\n');
            }
            if (request.moreToCome) {
                return;
            }
            socket.write(request.legacy
                ? encodeLegacyReply(request.requestId, reply, false)
                : encodeMsgReply(request.requestId, reply));
        }, MAX_MESSAGE_SIZE);

        socket.on('data', (chunk) => {
            try {
                reader.push(chunk);
            } catch (error) {
                if (!(error instanceof ProtocolError)) {
                    process.stderr.write('[mongo] internal error: ' + (error && error.stack ? error.stack : error) + '\n');
                } else if (verbose) {
                    process.stderr.write('[mongo] protocol error: ' + error.message + '\n');
                }
                socket.destroy();
            }
        });
        socket.on('error', () => socket.destroy());
    });

    return new Promise((resolve, reject) => {
        server.once('error', reject);
        server.listen(port, HOST, () => {
            server.removeListener('error', reject);
            resolve(server);
        });
    });
}

if (require.main === module) {
    const argument = process.argv[2];
    const port = argument === undefined ? 27017 : Number(argument);
    if (!Number.isInteger(port) || port < 0 || port > 65535) {
        process.stderr.write('usage: node server.js PORT\n');
        process.exit(2);
    }
    start(port, { verbose: process.env.MONGO_STANDIN_VERBOSE === '1' })
        .then((server) => {
            process.stdout.write('mongo stand-in listening on ' + HOST + ':' + server.address().port + '\n');
            const stop = () => process.exit(0);
            process.on('SIGTERM', stop);
            process.on('SIGINT', stop);
        })
        .catch((error) => {
            process.stderr.write('mongo stand-in could not listen on ' + HOST + ':' + port + ': ' + error.message + '\n');
            process.exit(1);
        });
}

module.exports = { start };
