#!/usr/bin/env bash
# Makes the Android resource ids with aapt (as the Android build does) and writes them as the C# class Resource.
# usage: generate-resource-ids.sh <AndroidManifest.xml> <res folder> <work folder> <namespace> <output .cs>
set -euo pipefail
manifest="$1"; res="$2"; work="$3"; namespace="$4"; out="$5"
mkdir -p "$work"
aapt package -f -m -J "$work" -M "$manifest" -S "$res" --output-text-symbols "$work"
awk -v ns="$namespace" '
    { consts[$2] = consts[$2] "            public const int " $3 " = " $4 ";\n" }
    END {
        print "// Generated from the Android resources by aapt.\nnamespace " ns "\n{\n    public partial class Resource\n    {"
        for (kind in consts) {
            print "        public partial class " toupper(substr(kind, 1, 1)) substr(kind, 2) "\n        {\n" consts[kind] "        }"
        }
        print "    }\n}"
    }' "$work/R.txt" > "$out"
