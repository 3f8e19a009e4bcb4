/*
 * Defines the product catalog reply, in which categories each hold a list of products with price,
 * stock and ordering data. TotalStockPage reads a JSON list of these categories from the
 * "Products" setting. It matches a product by Id and shows its Description. It also shows its
 * Amount divided by 1000.
 */
using System;
using System.Collections.Generic;

namespace SelteFen.Models
{
    public class GetPhysicalProductResponseModel : BaseResponseModel
    {
        public List<ProductCategory> ProductCategories { get; set; }
    }

    public class Product
    {
        public double Amount { get; set; }

        public object Average { get; set; }

        public int AverageOrderCount { get; set; }

        public int CurrencyCode { get; set; }

        public int CurrentStockCount { get; set; }

        public string Description { get; set; }

        public int DiscountRate { get; set; }

        public int Id { get; set; }

        public bool IsCreditable { get; set; }

        public int Order { get; set; }
    }

    public class ProductCategory
    {
        public string Description { get; set; }

        public int Id { get; set; }

        public List<Product> Products { get; set; }

        public string Type { get; set; }
    }
}
