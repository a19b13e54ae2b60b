#!/usr/bin/env bash
# Starts the servers the service needs, unless they already run: the RabbitMQ broker on
# 127.0.0.1:5672 and the MongoDB stand-in on 127.0.0.1:${MONGO_PORT:-27017}.
set -euo pipefail
cd "$(dirname "$0")/.."

if ! rabbitmqctl -q status >/dev/null 2>&1; then
    rabbitmq-server -detached
fi
# The node answers only once it has registered, a few seconds after -detached returns.
for _ in $(seq 1 60); do
    rabbitmqctl -q await_startup --timeout 120 >/dev/null 2>&1 && break
    sleep 2
done
rabbitmqctl -q await_startup --timeout 120

port="${MONGO_PORT:-27017}"
if [ -f stubs/mongo/server.js ] && ! (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
    nohup node stubs/mongo/server.js "$port" >/tmp/mongo-stand-in.log 2>&1 &
    for _ in $(seq 1 50); do
        (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
        sleep 0.2
    done
fi
