using System;

namespace Jalvalia.Models
{
    /// <summary>
    /// A state entry; ToString supplies the display name.
    /// </summary>
    public class State
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
