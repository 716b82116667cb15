#!/usr/bin/env bash
# Runs a .NET program in a 32-bit Mono: the code reads pointers as 4 bytes. The first run installs
# Mono and Xvfb, and unpacks the 32-bit runtime (i386, or armhf on Arm) into .mono32/ (git-ignored).
set -e
dir=$(cd "$(dirname "$0")/.." && pwd)/.mono32
case $(uname -m) in aarch64|arm*) arch=armhf ;; *) arch=i386 ;; esac
if [ ! -x "$dir/usr/bin/mono-sgen" ]; then
    sudo=; [ "$(id -u)" = 0 ] || sudo=sudo
    $sudo dpkg --add-architecture $arch
    $sudo apt-get update -qq
    $sudo env DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel xvfb xauth \
        $(for p in libc6 libgssapi-krb5-2 zlib1g libcairo2 libexif12 libfontconfig1 libgif7 libglib2.0-0 \
            libharfbuzz0b libjpeg62-turbo libpango-1.0-0 libpangocairo-1.0-0 libpng16-16 libtiff6 libx11-6; do
            echo $p:$arch; done) >/dev/null
    mkdir -p "$dir/deb"
    (cd "$dir/deb" && apt-get download -qq mono-runtime-sgen:$arch mono-runtime-common:$arch libgdiplus:$arch)
    for f in "$dir"/deb/*.deb; do dpkg -x "$f" "$dir"; done
    sed "s|\$mono_libdir|$dir/usr/lib|g" /etc/mono/config > "$dir/config"
fi
[ $# -gt 0 ] || exit 0
export LD_LIBRARY_PATH=$dir/usr/lib${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}
exec "$dir/usr/bin/mono-sgen" --config "$dir/config" "$@"
