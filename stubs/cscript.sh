#!/bin/sh
# Stand-in for Windows Script Host (c:\windows\system32\cscript.exe), installed as
# /windows/system32/cscript.exe. It serves the two scripts WME runs:
#   wmcmd.vbs -input IN -output OUT -loadprofile PRX   (Windows Media Encoder): writes OUT as a
#     copy of the recording IN, which stands for the encoded file;
#   //nologo vp.vbs PROJECT OUTPUT   (VideoReDo): writes OUTPUT as a copy of the recording of the
#     same name as PROJECT.
# Paths arrive as Windows paths joined with \.
unix()
{
	printf '%s' "$1" | tr '\\' '/'
}

[ "$1" = "//nologo" ] && shift
case "$1" in
*wmcmd.vbs)
	# The caller reads the encoder's priority once it has started, so it runs for a moment, as
	# the real encoder does.
	sleep 1
	shift
	while [ $# -gt 0 ]
	do
		case "$1" in
		-input) input=$2; shift ;;
		-output) output=$2; shift ;;
		esac
		shift
	done
	;;
*vp.vbs)
	input="${2%.*}.mpg"
	output=$3
	;;
*)
	echo "cscript: no such script: $1" >&2
	exit 1
	;;
esac
cp "$(unix "$input")" "$(unix "$output")"
