#!/bin/sh
# Stand-in for the NorroNix service backend: points every host name the client calls at 127.0.0.1 (idempotent).
for h in $(printf '%s.norronix.com ' user server promotions shop hermes breach bndw new_api api service1 atlasapi \
  atlasapiv2 v4api atlasbackend traps downloads) firebasedynamiclinks.googleapis.com; do
  grep -qxF "127.0.0.1 $h" /etc/hosts || echo "127.0.0.1 $h" >> /etc/hosts
done
