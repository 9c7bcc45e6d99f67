/*
 * A single pack checklist entry with a name, a checked state and its owning category. The
 * constructors chain, so every item starts unchecked.
 */
namespace MyUnits.Pack
{
    public class PackItem
    {
        public string Name { get; set; }

        public bool IsChecked { get; set; }
       
              
        public PackCategory Parent { get; set; }

        public PackItem()
        {
            IsChecked = false;
        }

        public PackItem(string name): this()
        {
            this.Name = name;
        }


        public PackItem(string name, PackCategory cat): this(name)
        {
            this.Parent = cat;
        }




    }
}
