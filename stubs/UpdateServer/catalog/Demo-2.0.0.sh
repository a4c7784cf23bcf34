#!/bin/sh
# Stand-in installer of the stand-in update service: prints the arguments it was started with.
echo "Demo 2.0.0 installer started with: $*"
