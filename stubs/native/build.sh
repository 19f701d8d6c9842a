#!/usr/bin/env bash
# Builds each C stand-in here (X.c) into out/libX.so; the projects copy out/*.so beside their programs
# and map "X.dll" to it with <dllmap> in their .config.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p out
for c in *.c; do
  gcc -shared -fPIC -O2 -Wall -o "out/lib${c%.c}.so" "$c"
done
