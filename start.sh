#!/bin/sh
# Starts the launcher with its stand-ins: the content server on 127.0.0.1:8765 and cmd.exe on PATH.
# Usage: ./start.sh [user-id] [name] [email] [nickname], then type commands (see README.md).
cd "$(dirname "$0")" || exit 1
python3 stubs/content_server.py & server=$!
trap 'kill $server' EXIT
PATH="$PWD/stubs/path:$PATH" dotnet run --project host -- "$@"
