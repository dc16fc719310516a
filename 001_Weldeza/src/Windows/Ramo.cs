/*
 * A tree node that holds a name, a value and optional child nodes, and records the value's runtime
 * type.
 */
using System;
using System.Collections.Generic;

namespace Weldeza.Windows
{
    public class Ramo
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public Type Tipo { get; set; }
        public List<Ramo> Figli { get; set; }

        public Ramo()
        {
        }

        /// <summary>
        /// The value must not be null here, since its runtime type is read to set Tipo; the
        /// parameterless constructor leaves Tipo unset.
        /// </summary>
        public Ramo(string name, object value)
        {
            Name = name;
            Value = value;
            Tipo = value.GetType();
        }

        /// <summary>
        /// Figli is created on the first append, so a node with no children keeps it null.
        /// </summary>
        public void Append(Ramo figlio)
        {
            if (Figli is null)
                Figli = new List<Ramo>();
            Figli.Add(figlio);
        }

        /// <summary>
        /// For example, new Ramo("Altezza", 3) displays as "Altezza : 3".
        /// </summary>
        public override string ToString()
        {
            return $"{Name} : {Value}";
        }
    }
}
