// Stand-in for Revit's API, namespace Autodesk.Revit.DB: not Revit. Revit is the host program that loads
// the add-in and can't be had here; this holds only the types and members that the add-in calls, with
// plain behaviour, and the public constructors that a host needs to make a document with elements.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum StorageType { None, Integer, Double, String, ElementId }

    public enum BuiltInCategory { INVALID = -1 }

    public class ElementId
    {
        public ElementId(long value) { Value = value; }
        public long Value { get; }
        public override bool Equals(object obj) => obj is ElementId altro && altro.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }

    public class ForgeTypeId
    {
        public ForgeTypeId(string typeId) { TypeId = typeId; }
        public string TypeId { get; }
        public override bool Equals(object obj) => obj is ForgeTypeId altro && altro.TypeId == TypeId;
        public override int GetHashCode() => (TypeId ?? "").GetHashCode();
        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
    }

    public static class SpecTypeId
    {
        public static class Boolean
        {
            public static ForgeTypeId YesNo => new ForgeTypeId("autodesk.spec:bool-1.0.0");
        }
    }

    public class Definition
    {
        private readonly ForgeTypeId _tipoDati;
        public Definition(string name, ForgeTypeId dataType) { Name = name; _tipoDati = dataType; }
        public string Name { get; }
        public ForgeTypeId GetDataType() => _tipoDati;
    }

    public class Parameter
    {
        private object _valore;
        private readonly ForgeTypeId _unita;
        // unitTypeId: the unit that the project displays the value in; none is the general number unit
        public Parameter(Definition definition, StorageType storageType, bool isReadOnly = false, ForgeTypeId unitTypeId = null)
        {
            Definition = definition;
            StorageType = storageType;
            IsReadOnly = isReadOnly;
            _unita = unitTypeId ?? new ForgeTypeId("autodesk.unit.unit:general");
        }
        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public bool IsReadOnly { get; }
        public bool HasValue => _valore != null;
        public bool Set(int value) => Imposta(value);
        public bool Set(double value) => Imposta(value);
        public bool Set(string value) => Imposta(value);
        public void ClearValue() => _valore = null;
        public int AsInteger() => _valore is int valore ? valore : 0;
        public double AsDouble() => _valore is double valore ? valore : 0;
        public string AsString() => _valore as string;
        public ForgeTypeId GetUnitTypeId() => _unita;

        private bool Imposta(object valore)
        {
            if (IsReadOnly)
                return false;
            _valore = valore;
            return true;
        }
    }

    public class ParameterMap
    {
        private readonly List<Parameter> _parametri;
        internal ParameterMap(List<Parameter> parametri) { _parametri = parametri; }
        public ParameterMapIterator ForwardIterator() => new ParameterMapIterator(_parametri);
    }

    public class ParameterMapIterator
    {
        private readonly List<Parameter> _parametri;
        private int _indice = -1;
        internal ParameterMapIterator(List<Parameter> parametri) { _parametri = parametri; }
        public void Reset() => _indice = -1;
        public bool MoveNext() => ++_indice < _parametri.Count;
        public string Key => _parametri[_indice].Definition.Name;
        public object Current => _parametri[_indice];
    }

    public class Category
    {
        // As in Revit, a built-in category's id is its BuiltInCategory value.
        public Category(BuiltInCategory builtInCategory)
        {
            BuiltInCategory = builtInCategory;
            Id = new ElementId((long)builtInCategory);
        }
        public ElementId Id { get; }
        public BuiltInCategory BuiltInCategory { get; }

        /// <summary>
        /// Only categories of elements already in the document are found, and null is returned
        /// otherwise; Revit finds a category by its id whether or not any element uses it.
        /// </summary>
        public static Category GetCategory(Document document, ElementId categoryId) =>
            document.Elementi.Select(e => e.Category).FirstOrDefault(c => c != null && c.Id.Equals(categoryId));
    }

    // Revit keeps lengths in feet and angles in radians; a value in a display unit is converted to those.
    public static class UnitUtils
    {
        private static readonly Dictionary<string, double> _fattori = new Dictionary<string, double>
        {
            ["autodesk.unit.unit:general"] = 1,
            ["autodesk.unit.unit:feet"] = 1,
            ["autodesk.unit.unit:millimeters"] = 1 / 304.8,
            ["autodesk.unit.unit:centimeters"] = 1 / 30.48,
            ["autodesk.unit.unit:meters"] = 1 / 0.3048,
            ["autodesk.unit.unit:degrees"] = Math.PI / 180,
        };

        /// <summary>
        /// Only these six units are known, and any other throws KeyNotFoundException; Revit
        /// converts from any unit that fits the value's spec.
        /// </summary>
        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value * _fattori[unitTypeId.TypeId];
    }

    public static class LabelUtils
    {
        /// <summary>
        /// Gives the enum's name; Revit gives the category's localized display name.
        /// </summary>
        public static string GetLabelFor(BuiltInCategory builtInCategory) => builtInCategory.ToString();
    }

    public class Element
    {
        private readonly List<Parameter> _parametri;
        public Element(Document document, string name, Category category, params Parameter[] parameters)
        {
            Name = name;
            Category = category;
            _parametri = parameters.ToList();
            document.Elementi.Add(this);
            // Ids count elements from 1 in the order they are created, unlike the ids that Revit
            // assigns.
            Id = new ElementId(document.Elementi.Count);
        }
        public ElementId Id { get; }
        public string Name { get; }
        public Category Category { get; }
        public ParameterMap ParametersMap => new ParameterMap(_parametri);
        public Parameter LookupParameter(string name) => _parametri.FirstOrDefault(p => p.Definition.Name == name);
    }

    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        public ElementId ElementId { get; }
    }

    public class Document
    {
        internal List<Element> Elementi { get; } = new List<Element>();
        public Element GetElement(Reference reference) => Elementi.FirstOrDefault(e => e.Id.Equals(reference.ElementId));
    }

    // Revit keeps changes made inside a transaction; the stand-in writes at once and needs no more.
    public class Transaction : IDisposable
    {
        public Transaction(Document document, string name) { }
        public void Start() { }
        public void Commit() { }
        public void Dispose() { }
    }

    public class ElementSet { }

    public class CategorySet { }
}
