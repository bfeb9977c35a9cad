// The data classes that the test schemas of package "shop" bind to.
using System.Collections.Generic;

namespace shop {
    public class Item {
        public int parent_id;
        public long sinceMsecs;
        public long until;
        public string title;
        public int[] codes;
        public int? maybe;
        public List<long> sizes;
    }

    public class Circle {
    }

    public enum Colour {
        Red
    }
}
