#!/usr/bin/env bash
# Installs what the build, the tests and the start need, only when something is missing.
set -e
need=()
command -v mono >/dev/null 2>&1 || need+=(mono-devel)
command -v xvfb-run >/dev/null 2>&1 || need+=(xvfb xauth)
command -v dot >/dev/null 2>&1 || need+=(graphviz)
command -v xdg-open >/dev/null 2>&1 || need+=(xdg-utils)
[ -e /usr/lib/lp_solve/liblpsolve55.so ] || need+=(lp-solve)
command -v gcc >/dev/null 2>&1 || need+=(gcc)
if [ ${#need[@]} -gt 0 ]; then
  SUDO=""; [ "$(id -u)" -ne 0 ] && SUDO="sudo"
  $SUDO apt-get update -qq
  DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y -qq "${need[@]}"
fi
