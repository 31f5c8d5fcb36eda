#!/bin/sh
# ./run.sh test            build everything, then run the tests (own network namespace and HOME)
# ./run.sh start           start GRemote (under Xvfb at the phone's 240x320 screen without a display)
# ./run.sh server [opts]   start the stand-in PC server (see the README)
set -e
cd "$(dirname "$0")"
build() { dotnet build GRemote.slnx -nologo -v q "$@"; }
case "$1" in
test)
	build
	export HOME="$(mktemp -d)"
	unshare -n sh -c 'ip link set lo up && xvfb-run -a -s "-screen 0 240x320x24" sh -c "evilwm -bw 0 & dotnet test tests/GRemote.Tests.csproj --no-build -nologo"'
	;;
start)
	build >/dev/null
	if [ -n "$DISPLAY" ]; then
		exec mono src/bin/Debug/net48/GRemote.exe
	fi
	exec xvfb-run -a -s "-screen 0 240x320x24" sh -c 'evilwm -bw 0 & exec mono src/bin/Debug/net48/GRemote.exe'
	;;
server)
	shift
	build >/dev/null
	exec mono stubs/Server/bin/Debug/net48/GRemoteServer.exe "$@"
	;;
*)
	echo "usage: ./run.sh test | start | server [--name N] [--password P] [--mac M] [--auto] [--bt-port N]" >&2
	exit 2
	;;
esac
