#!/usr/bin/env bash
# Stand-in for the tool's S3 bucket: packs RMA_analyzer's build output into RMA_tool.zip and serves it over HTTP on 127.0.0.1.
# Usage: stubs/s3_bucket.sh <RMA_analyzer build output folder> [port] [zip password]
set -e
root=$(mktemp -d)
mkdir "$root/wellavio-rma-tool"
# stored, not deflated (zip -0): ExtractZip unpacks only a zip over 10000 bytes
zip -q -0 -j -D -P "${3:-ZIP_PASSWORD_PLACEHOLDER}" "$root/wellavio-rma-tool/RMA_tool.zip" "$1"/*
exec python3 -m http.server "${2:-8000}" --bind 127.0.0.1 --directory "$root"
