#!/bin/sh
# Sample installer: records its run in the file that SAMPLE_INSTALL_LOG names.
echo "Install.bat $*" >> "${SAMPLE_INSTALL_LOG:-/dev/null}"
exit 0
