#!/bin/sh
# Stand-in web browser for BlogSize under Mono, where no browser is registered: it records the
# URL it was asked to open, printing it and appending it to $BLOGSIZE_BROWSER_LOG (by default
# browser.log beside this script). It opens nothing.
log="${BLOGSIZE_BROWSER_LOG:-$(dirname "$0")/browser.log}"
echo "$1"
echo "$1" >> "$log"
