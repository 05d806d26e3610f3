#!/bin/sh
# Registers the stand-in browser (browser.sh beside this script) as the default browser in
# Mono's registry, in the key BlogSize reads: HKEY_CLASSES_ROOT\http\shell\open\command.
browser="$(cd "$(dirname "$0")" && pwd)/browser.sh"
chmod +x "$browser"
csharp -e "var k = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(\"http\\\\shell\\\\open\\\\command\"); k.SetValue(\"\", \"\\\"$browser\\\" \\\"%1\\\"\"); k.Close();"
