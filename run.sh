#!/usr/bin/env bash
# Builds the solution and starts PandA for Win under Mono, with an X system tray (trayer) so that the
# tray icon can be clicked, and the LMS stand-in (stubs/LmsServer) on 127.0.0.1:$PANDA_PORT (8931) with
# its sample data; the config file's lms-url and login-url point the app at it. Links go to the
# browser stand-in (stubs/browser), which writes them to browser.log. The example plugin is loaded
# from ./plugins; toasts are written to standard error as "[toast] ...". Without a DISPLAY it
# makes a virtual one with Xvfb.
set -e
cd "$(dirname "$0")"
if [ -z "$DISPLAY" ]; then
  exec xvfb-run -a -s "-screen 0 1280x800x24" "$0" "$@"
fi
dotnet build PandA.slnx -v q -nologo
# The example plugin goes to the app's ./plugins.
mkdir -p PandAforWin/bin/Debug/net48/plugins
cp PandAPlugins/Example/bin/Debug/net48/PandAforWin.ExamplePlugin.dll PandAforWin/bin/Debug/net48/plugins/
url="http://127.0.0.1:${PANDA_PORT:-8931}"
# The browser stand-in: links the app opens are written to browser.log.
export PATH="$PWD/stubs/browser:$PATH" PANDA_BROWSER_LOG="$PWD/browser.log"
cfg="${XDG_CONFIG_HOME:-$HOME/.config}/PandAforWin/config.xml"
if [ ! -f "$cfg" ]; then
  mkdir -p "$(dirname "$cfg")"
  echo "<config><app-config><lms-url>$url</lms-url><login-url>$url</login-url></app-config></config>" > "$cfg"
elif ! grep -q "<lms-url>" "$cfg"; then
  sed -i "s#<app-config>#<app-config><lms-url>$url</lms-url><login-url>$url</login-url>#" "$cfg"
fi
mono stubs/LmsServer/bin/Debug/net48/LmsServer.exe "${PANDA_PORT:-8931}" stubs/LmsServer/bin/Debug/net48/sample-data.json "$PWD/webhooks.log" &
server=$!
cd PandAforWin/bin/Debug/net48
trayer --edge top --align right --widthtype pixel --width 200 --height 24 &
tray=$!
trap 'kill $tray $server 2>/dev/null' EXIT
mono PandAforWin.exe || true
# 再起動 starts a new process: the tray stays while one runs.
while pgrep -f PandAforWin.exe >/dev/null; do sleep 1; done
