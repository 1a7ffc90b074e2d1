// Paged search with Mirorel.NoSql: a DataSearchCondition subclass → MongoDataMaintainer<T>.Get.
// Run: dotnet build examples/NoSql/NoSqlExample.csproj && mono examples/NoSql/bin/Debug/net48/NoSqlExample.exe
using System;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using Mirorel.NoSql;

namespace NoSqlExample
{
    /// <summary>
    /// A stored document whose Title and Year property names match the Field strings used in the
    /// search condition below.
    /// </summary>
    public class Book : MongoModel
    {
        public string Title { get; set; }
        public int Year { get; set; }
    }

    public class BookCondition : DataSearchCondition
    {
        public FieldCondition<string> Title { get; set; }
        public FieldCondition<int> Year { get; set; }
    }

    public class BookMaintainer : MongoDataMaintainer<Book>
    {
        public BookMaintainer() : base("library", "books") { }

        /// <summary>
        /// Inserts all given books in one batch through the maintainer's collection.
        /// </summary>
        public void Add(params Book[] books) { Collection.InsertBatch(books); }
    }

    public static class Program
    {
        public static void Main()
        {
            var books = new BookMaintainer();
            // Inserts 25 books, titled "Volume 1" to "Volume 25", with years 1991 to 2015.
            for (int i = 1; i <= 25; i++)
                books.Add(new Book { Title = "Volume " + i, Year = 1990 + i });

            // Of the inserted books, years 2000 to 2015 pass the Year filter, 16 in all. Sorted by
            // year descending with 5 per page, page 2 would hold 2010 down to 2006 if pages count
            // from 1, or 2005 down to 2001 if they count from 0.
            var condition = new BookCondition
            {
                Title = new FieldCondition<string> { Field = "Title", ComparePattern = ComparePatterns.Like, Values = new[] { "volume" } },
                Year = new FieldCondition<int> { Field = "Year", ComparePattern = ComparePatterns.GreaterEqualOnly, Values = new[] { 2000 } },
                SortFields = new[] { new SortField { Field = "Year", Order = SortOrder.Descending } },
                PageIndex = 2,
                PageSize = 5
            };
            foreach (var book in books.Get(condition))
                Console.WriteLine(book.Year + "  " + book.Title);
            Console.WriteLine("page " + condition.PageIndex + " (size " + condition.PageSize + "), total " + condition.Total);
        }
    }
}
