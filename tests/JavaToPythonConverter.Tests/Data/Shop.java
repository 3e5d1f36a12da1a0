import java.util.ArrayList;
import java.util.HashMap;
import java.util.List;
import java.util.Map;

public class Shop {
    enum Category { FOOD, TOOLS, TOYS }

    private String name;
    private List<String> items = new ArrayList<>();
    private Map<String, Integer> stock = new HashMap<>();
    private int sales;

    public Shop(String name) {
        this.name = name;
        sales = 0;
    }

    public void add(String item, int count) {
        items.add(item);
        stock.put(item, count);
    }

    public int sell(String item, int count) {
        if (!stock.containsKey(item)) {
            throw new IllegalArgumentException("unknown item " + item);
        }
        int left = stock.get(item) - count;
        if (left < 0) {
            left = 0;
        } else {
            sales += count;
        }
        stock.put(item, left);
        return left;
    }

    public String describe(Category category) {
        switch (category) {
            case FOOD:
                return "food";
            case TOOLS:
                return "tools";
            default:
                return "other";
        }
    }

    public static void main(String[] args) {
        Shop shop = new Shop("Corner");
        shop.add("apple", 10);
        shop.add("hammer", 2);
        for (int i = 0; i < 3; i++) {
            shop.sell("apple", 2);
        }
        System.out.println(shop.name + " has " + shop.items.size() + " items");
        System.out.println("apples left: " + shop.stock.get("apple"));
        System.out.println("sales: " + shop.sales);
        try {
            shop.sell("pear", 1);
        } catch (IllegalArgumentException e) {
            System.out.println("error: " + e.getMessage());
        }
        System.out.println(shop.describe(Category.TOOLS));
        int total = 0;
        for (String item : shop.items) {
            total += shop.stock.get(item);
        }
        System.out.println("total stock: " + total);
    }
}
