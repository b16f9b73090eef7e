#!/usr/bin/env bash
# Regenerates the AssetBundleManifest bundle_resources/bundle_resources from the bundle files present.
cd "$(dirname "$0")/StreamingAssets/android/bundle_resources" || exit 1
{
  echo '{"type": "AssetBundleManifest", "bundles": ['
  find assets -type f -name '*.bundle' | sort | while read -r f; do
    echo "  {\"name\": \"$f\", \"hash\": \"$(md5sum < "$f" | cut -c1-32)\", \"dependencies\": []},"
  done | sed '$ s/,$//'
  echo ']}'
} > bundle_resources
