#!/bin/bash
# gen-resource.sh - generate Resources/Resource.designer.cs of the TorvaRo app from its Android resources.
#
# Usage:
#   VALVIVEX.Norroza.M1.Mobile.App.TorvaRo/gen-resource.sh [APP_PROJECT_DIR]
#
#   APP_PROJECT_DIR defaults to the folder of this script. The script reads
#   APP_PROJECT_DIR/Resources/<type>[-qualifiers]/* and APP_PROJECT_DIR/Properties/AndroidManifest.xml,
#   and (re)writes APP_PROJECT_DIR/Resources/Resource.designer.cs. Rerun it after adding or renaming any
#   resource (layout, menu, string, id, colour, ...). It needs Debian's aapt and android-framework-res:
#       apt-get install -y aapt android-framework-res
#
# What it does, as Xamarin.Android's build does:
#   1. copies the resources to a temp res/ dir with the file names lowercased (aapt only takes [a-z0-9_.]),
#      and lowercases the file-based references inside the XML (@layout/, @drawable/, @menu/, @anim/,
#      @animator/, @xml/, @mipmap/, @raw/; value names such as @string/Foo keep their case);
#   2. runs  aapt package -f -m -J out -S res -M AndroidManifest.xml -I framework-res.apk
#      (aapt also checks that every @string/.., @color/.., @drawable/.. referenced exists);
#   3. converts out/.../R.java into the C# class `Resource` (namespace VALVIVEX.Norroza.M1.Mobile, const int ids),
#      mapping lowercased file names back to the case of the file (Resource.Layout.Fragment_PatientDetail).
#      Class names as in Xamarin: anim -> Animation, animator -> Animator, attr -> Attribute, dimen -> Dimension,
#      bool -> Boolean, ...; R.anim is also written as `Anim`, because App/TorvaRo uses Resource.Anim.*
#      (and Common/Android uses Resource.Animation.*). Styleables and empty classes are left out.
#
# Environment: NAMESPACE (default VALVIVEX.Norroza.M1.Mobile), FRAMEWORK_RES (default: found with dpkg -L),
#              KEEP_TMP=1 keeps the temp dir (its path is printed).
set -euo pipefail

APP_DIR="${1:-$(dirname "$0")}"
APP_DIR="$(cd "$APP_DIR" && pwd)"
NAMESPACE="${NAMESPACE:-VALVIVEX.Norroza.M1.Mobile}"
RES_DIR="$APP_DIR/Resources"
MANIFEST="$APP_DIR/Properties/AndroidManifest.xml"
OUT_FILE="$RES_DIR/Resource.designer.cs"

command -v aapt >/dev/null || { echo "aapt not found: apt-get install -y aapt android-framework-res" >&2; exit 1; }
FRAMEWORK_RES="${FRAMEWORK_RES:-$(dpkg -L android-framework-res 2>/dev/null | grep '/framework-res\.apk$' | head -n1 || true)}"
[ -n "$FRAMEWORK_RES" ] && [ -f "$FRAMEWORK_RES" ] || { echo "framework-res.apk not found: apt-get install -y android-framework-res" >&2; exit 1; }
[ -d "$RES_DIR" ] || { echo "no resource dir $RES_DIR" >&2; exit 1; }
[ -f "$MANIFEST" ] || { echo "no manifest $MANIFEST" >&2; exit 1; }

TMP="$(mktemp -d /tmp/gen-resource.XXXXXX)"
if [ "${KEEP_TMP:-0}" = "1" ]; then echo "temp dir: $TMP" >&2; else trap 'rm -rf "$TMP"' EXIT; fi

# 1. lowercased copy
python3 - "$RES_DIR" "$MANIFEST" "$TMP" <<'PY'
import os, re, sys, shutil
res_dir, manifest, tmp = sys.argv[1:4]
FILE_TYPES = ('layout', 'menu', 'drawable', 'anim', 'animator', 'xml', 'mipmap', 'raw')
ref = re.compile(r'@(\+?)(' + '|'.join(FILE_TYPES) + r')/([A-Za-z0-9_]+)')
def fix(text):
    return ref.sub(lambda m: '@%s%s/%s' % (m.group(1), m.group(2), m.group(3).lower()), text)
seen = {}
for d in sorted(os.listdir(res_dir)):
    src = os.path.join(res_dir, d)
    if not os.path.isdir(src):
        continue
    dst = os.path.join(tmp, 'res', d)
    os.makedirs(dst, exist_ok=True)
    for f in sorted(os.listdir(src)):
        if not os.path.isfile(os.path.join(src, f)):
            continue
        low = f.lower()
        key = (d, low)
        if key in seen:
            sys.exit('resource files differ only in case: %s/%s and %s/%s' % (d, seen[key], d, f))
        seen[key] = f
        if f.endswith('.xml'):
            with open(os.path.join(src, f), encoding='utf-8') as fh:
                text = fh.read()
            with open(os.path.join(dst, low), 'w', encoding='utf-8') as fh:
                fh.write(fix(text))
        else:
            shutil.copyfile(os.path.join(src, f), os.path.join(dst, low))
with open(manifest, encoding='utf-8') as fh:
    text = fh.read()
with open(os.path.join(tmp, 'AndroidManifest.xml'), 'w', encoding='utf-8') as fh:
    fh.write(fix(text))
PY

# 2. aapt
mkdir -p "$TMP/out"
( cd "$TMP" && aapt package -f -m -J out -S res -M AndroidManifest.xml -I "$FRAMEWORK_RES" )
R_JAVA="$(find "$TMP/out" -name R.java | head -n1)"
[ -n "$R_JAVA" ] || { echo "aapt wrote no R.java" >&2; exit 1; }

# 3. R.java -> Resource.designer.cs
python3 - "$RES_DIR" "$R_JAVA" "$OUT_FILE" "$NAMESPACE" <<'PY'
import os, re, sys
res_dir, r_java, out_file, namespace = sys.argv[1:5]

FILE_TYPES = ('layout', 'menu', 'drawable', 'anim', 'animator', 'xml', 'mipmap', 'raw')
# R.<type> -> nested class names in Resource (Xamarin.Android's names; anim also as Anim for 001)
CLASS_NAMES = {
    'anim': ['Animation', 'Anim'], 'animator': ['Animator'], 'array': ['Array'], 'attr': ['Attribute'],
    'bool': ['Boolean'], 'color': ['Color'], 'dimen': ['Dimension'], 'drawable': ['Drawable'],
    'font': ['Font'], 'fraction': ['Fraction'], 'id': ['Id'], 'integer': ['Integer'], 'interpolator': ['Interpolator'],
    'layout': ['Layout'], 'menu': ['Menu'], 'mipmap': ['Mipmap'], 'plurals': ['Plurals'], 'raw': ['Raw'],
    'string': ['String'], 'style': ['Style'], 'transition': ['Transition'], 'xml': ['Xml'],
}

# original case of file-based resources: (type, lowercased name) -> name as the file is spelled
original = {}
for d in os.listdir(res_dir):
    if not os.path.isdir(os.path.join(res_dir, d)):
        continue
    rtype = d.split('-')[0]
    if rtype not in FILE_TYPES:
        continue
    for f in os.listdir(os.path.join(res_dir, d)):
        name = f[:-6] if f.endswith('.9.png') else os.path.splitext(f)[0]
        original[(rtype, name.lower())] = name

with open(r_java, encoding='utf-8') as fh:
    java = fh.read()

classes = {}
for m in re.finditer(r'public static final class (\w+) \{(.*?)\n    \}', java, re.S):
    rtype, body = m.group(1), m.group(2)
    if rtype == 'styleable':
        continue
    if rtype not in CLASS_NAMES:
        sys.exit('unknown resource type R.%s: add it to CLASS_NAMES' % rtype)
    fields = []
    for f in re.finditer(r'public static final int (\w+)\s*=\s*(0x[0-9a-fA-F]+|\d+);', body):
        name, value = f.group(1), int(f.group(2), 0)
        if rtype in FILE_TYPES:
            name = original.get((rtype, name), name)
        fields.append((name, value))
    fields.sort(key=lambda x: (x[0].lower(), x[0]))
    if not fields:
        continue
    for cname in CLASS_NAMES[rtype]:
        classes[cname] = fields

lines = []
w = lines.append
w('#pragma warning disable 1591')
w('//------------------------------------------------------------------------------')
w('// <auto-generated>')
w('//     This code was generated by a tool.')
w('//')
w('//     Changes to this file may cause incorrect behavior and will be lost if')
w('//     the code is regenerated.')
w('// </auto-generated>')
w('//------------------------------------------------------------------------------')
w('')
w('namespace %s' % namespace)
w('{')
w('\t')
w('\t')
w('\t[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]')
w('\tpublic partial class Resource')
w('\t{')
w('\t\t')
for cname in sorted(classes):
    w('\t\tpublic partial class %s' % cname)
    w('\t\t{')
    w('\t\t\t')
    for name, value in classes[cname]:
        w('\t\t\t// aapt resource value: 0x%X' % value)
        w('\t\t\tpublic const int %s = %d;' % (name, value))
        w('\t\t\t')
    w('\t\t\tprivate %s()' % cname)
    w('\t\t\t{' )
    w('\t\t\t}')
    w('\t\t}')
    w('\t\t')
w('\t}')
w('}')
w('#pragma warning restore 1591')
with open(out_file, 'w', encoding='utf-8') as fh:
    fh.write('\n'.join(lines) + '\n')
print('wrote %s: %s' % (out_file, ', '.join('%s %d' % (c, len(classes[c])) for c in sorted(classes))))
PY
