// Stand-in for the Spine runtime: the libGDX texture atlas text (pages and regions).
using System.Collections.Generic;

namespace Spine {
    public class AtlasPage {
        internal string name;
        public object rendererObject;
        public int width, height;
    }

    public class AtlasRegion {
        internal string name;
        internal int x, y, width, height;
        public AtlasPage page;
        public bool rotate;
    }

    // A blank line starts a page: its file name, then "key: value" lines; each further name line starts a region.
    public class Atlas {
        internal List<AtlasPage> pages = new List<AtlasPage>();
        readonly List<AtlasRegion> regions = new List<AtlasRegion>();

        public Atlas(string text) {
            AtlasPage page = null;
            AtlasRegion region = null;
            foreach (string raw in text.Split('\n')) {
                string line = raw.Trim();
                if (line.Length == 0) { page = null; continue; }
                int colon = line.IndexOf(':');
                if (colon < 0) {
                    region = null;
                    if (page == null) pages.Add(page = new AtlasPage { name = line });
                    else regions.Add(region = new AtlasRegion { name = line, page = page });
                    continue;
                }
                string key = line.Substring(0, colon).Trim();
                string[] v = line.Substring(colon + 1).Split(',');
                // Pages keep only size, and regions only rotate, xy and size; other keys, such as
                // orig and offset, are ignored here, though the Spine runtime reads them.
                if (region == null) {
                    if (key == "size") { page.width = int.Parse(v[0]); page.height = int.Parse(v[1]); }
                } else if (key == "rotate") region.rotate = v[0].Trim() == "true";
                else if (key == "xy") { region.x = int.Parse(v[0]); region.y = int.Parse(v[1]); }
                else if (key == "size") { region.width = int.Parse(v[0]); region.height = int.Parse(v[1]); }
            }
        }

        public AtlasRegion FindRegion(string name) { return regions.Find(r => r.name == name); }
    }
}
