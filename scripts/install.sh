#!/usr/bin/env bash
# Installs what a fresh machine lacks: Mono, RabbitMQ and the Mongo stand-in's npm packages.
set -euo pipefail
cd "$(dirname "$0")/.."

if ! command -v mono >/dev/null || ! command -v rabbitmq-server >/dev/null; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get update -qq
    apt-get install -y -qq mono-complete rabbitmq-server >/dev/null
fi
rabbitmq-plugins enable --offline rabbitmq_management >/dev/null
if [ -f stubs/mongo/package.json ]; then
    (cd stubs/mongo && npm ci --silent --no-audit --no-fund)
fi
