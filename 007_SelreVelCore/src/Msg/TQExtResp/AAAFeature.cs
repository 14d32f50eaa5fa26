/*
 * Keeps a process-wide map from feature name to value behind a lazily created single instance,
 * reached only through static methods.
 */
using System;
using System.Collections.Concurrent;
using SelreVel.Core.API.Util;
using SelreVel.Core.Msg.TQExtResp;

namespace SelreVel.Core.Msg.TQExtResp {
    public class AAAFeature {
        private static AAAFeature _instance = null;
        private ConcurrentDictionary<String, string> _featureMap = null;
        private AAAFeature() {
            _featureMap = new ConcurrentDictionary<String, string>();
        }

        public static void Clear() {
            // Clear also creates the instance when none exists yet.
            if (_instance == null)
                _instance = new AAAFeature();
            else
                _instance._featureMap.Clear();
        }
        public static void SetFeature(String name, string value) {
            if (_instance == null)
                _instance = new AAAFeature();

            // TryAdd followed by indexer assignment makes this an insert-or-overwrite.
            if (!_instance._featureMap.TryAdd(name, value))
                _instance._featureMap[name] = value;
        }
        public static string GetFeature(string name) {
            string value;
            // Returns null both before any SetFeature or Clear call and for a name that was never
            // set.
            if (_instance != null && _instance._featureMap.TryGetValue(name, out value))
                return value;
            return null;
        }
    }
}
