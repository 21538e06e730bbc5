#!/usr/bin/env bash
# Builds the solution and starts PandA for Win under Mono, with an X system tray (trayer) so that the
# tray icon can be clicked. Without a DISPLAY it makes a virtual one with Xvfb.
set -e
cd "$(dirname "$0")"
if [ -z "$DISPLAY" ]; then
  exec xvfb-run -a -s "-screen 0 1280x800x24" "$0" "$@"
fi
dotnet build PandA.slnx -v q -nologo
cd 001_PandA/bin/Debug/net48
trayer --edge top --align right --widthtype pixel --width 200 --height 24 &
tray=$!
trap 'kill $tray 2>/dev/null' EXIT
mono PandAforWin.exe || true
# 再起動 starts a new process: the tray stays while one runs.
while pgrep -f PandAforWin.exe >/dev/null; do sleep 1; done
