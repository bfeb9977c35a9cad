// The data classes that the test schemas of package "shop" bind to.
namespace shop {
    public class Item {
    }

    public class Circle {
    }

    public enum Colour {
        Red
    }
}
