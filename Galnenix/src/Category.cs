/*
 * Holds one category name split off a log message by LogText.
 */
namespace Galnenix
{
    public class Category
    {
        public string Name { get; set; }

        public Category(string name)
        {
            Name = name;
        }
    }
}
