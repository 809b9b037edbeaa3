#!/usr/bin/env bash
# Starts the program as a user runs it here: builds it, starts the SQL Server stand-in
# (stubs/SqlServer) on 127.0.0.1:14330 with its data in ~/.biowes/sqldata unless something already
# listens there, creates the BioWes databases (tools/setup-databases.sh) when the stand-in has none
# yet, and runs the program with Mono (under xvfb-run when there is no display).
# First user: admin@biowes.local / admin (local and central storage).
set -euo pipefail
cd "$(dirname "$0")/.."
data="$HOME/.biowes/sqldata"
listening() { (exec 3<>/dev/tcp/127.0.0.1/14330) 2>/dev/null; }
dotnet build start/BioWesProjectManager.csproj -nologo -v:q
if ! listening; then
  dotnet build stubs/SqlServer/SqlServer.csproj -nologo -v:q
  mkdir -p "$data"
  nohup dotnet stubs/SqlServer/bin/Debug/SqlServer.dll --port 14330 --data "$data" > "$HOME/.biowes/sqlserver.log" 2>&1 &
  for _ in $(seq 100); do listening && break; sleep 0.2; done
fi
[ -f "$data/biowes_local.db" ] || tools/setup-databases.sh
cd start/bin/Debug
if [ -n "${DISPLAY:-}" ]; then exec mono BioWesProjectManager.exe; else exec xvfb-run -a mono BioWesProjectManager.exe; fi
