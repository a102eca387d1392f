#!/usr/bin/env bash
# Starts the app on this machine: builds, runs the tracking server replacement on a loopback
# port, then the platform start (the app) against it until standard input closes.
set -e
cd "$(dirname "$0")"
PORT="${PORT:-5180}"
dotnet build Calvinix.slnx
dotnet stubs/server/bin/Debug/net10.0/TrackingServer.dll --urls "http://127.0.0.1:$PORT" &
SERVER=$!
trap 'kill $SERVER 2>/dev/null' EXIT
for i in $(seq 1 100); do
  (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null && break
  sleep 0.2
done
TRACKING_SERVER="http://127.0.0.1:$PORT" dotnet platform/bin/Debug/net10.0/Calvinix.Platform.dll
