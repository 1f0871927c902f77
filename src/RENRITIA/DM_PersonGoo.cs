using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using System;

namespace RENRITIA
{
    /// <summary>
    /// Represents a DM_Person geometry object.
    /// </summary>
    public sealed class DM_PersonGoo : GH_Goo<DM_Person>
    {
        // Serialize keys
        private const string IoTextKey = "Name";
        /// <summary>
        /// These key names are what stored documents contain. Renaming one would stop Read from
        /// finding values written under the old name.
        /// </summary>
        private const string IoAgeKey = "Age";
        private const string IoYearKey = "Year";
        private const string IoMoneyKey = "Money";

        #region IGH_Goo
        /// <summary>
        /// Initializes a new instance of the DM_PersonGoo class.
        /// </summary>
        public DM_PersonGoo() : this(null) { }

        /// <summary>
        /// Initializes a new instance of the DM_PersonGoo class with the specified person.
        /// </summary>
        /// <param name="person">The DM_Person object to wrap.</param>
        public DM_PersonGoo(DM_Person person)
        {
            Value = person;
        }

        /// <summary>
        /// Creates a duplicate of the current DM_PersonGoo instance.
        /// </summary>
        /// <returns>A duplicate of the current DM_PersonGoo instance.</returns>
        public override IGH_Goo Duplicate()
        {
            // The new wrapper holds the same DM_Person instance, so changes to one wrapper's
            // person show up in the duplicate.
            return new DM_PersonGoo(Value);
        }

        /// <summary>
        /// Returns a string representation of the current DM_PersonGoo instance.
        /// </summary>
        /// <returns>A string representation of the current DM_PersonGoo instance.</returns>
        public override string ToString()
        {
            if (Value == null) return "No person";
            return Value.ToString();
        }

        /// <summary>
        /// Gets the name of the type represented by this DM_PersonGoo instance.
        /// </summary>
        public override string TypeName
        {
            get { return "DM_Person"; }
        }

        /// <summary>
        /// Gets the description of the type represented by this DM_PersonGoo instance.
        /// </summary>
        public override string TypeDescription
        {
            get { return "DM_Person's data"; }
        }

        /// <summary>
        /// Gets a value indicating whether the DM_PersonGoo instance is valid.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                // A value built by CastFrom always has either a null Money or an empty Name, so a
                // person cast from a single input is often invalid until the other fields are set.
                if (Value == null) return false;
                if (Value.Name == null) return false;
                if (Value.Age < 0) return false;
                if (Value.Year < 0) return false;
                if (Value.Money == null) return false;
                return true;
            }
        }

        /// <summary>
        /// Gets the reason why the DM_PersonGoo instance is invalid.
        /// </summary>
        public override string IsValidWhyNot
        {
            get
            {
                // The checks run in the same order as IsValid, so the message names the first
                // failing rule.
                if (Value == null) return "No data";
                if (Value.Name == null) return "No text data";
                if (Value.Age < 0) return "Negative integer data";
                if (Value.Year < 0) return "Negative integer data";
                if (Value.Money == null) return "No data";
                return string.Empty;
            }
        }

        /// <summary>
        /// Casts the specified source object to the DM_PersonGoo instance.
        /// </summary>
        /// <param name="source">The source object to cast.</param>
        /// <returns>True if the cast is successful; otherwise, false.</returns>
        public override bool CastFrom(object source)
        {
            if (source == null) return false;

            // From string
            string ghSTR = source as string;
            // Each input type fills only one field and leaves the rest at their defaults: an empty
            // or 0 value, or a null Money.
            if (ghSTR != null)
            {
                Value = new DM_Person(ghSTR, 0, 0, null);
                return true;
            }

            // From GH_String
            GH_String gH_STR = source as GH_String;
            if (gH_STR != null)
            {
                Value = new DM_Person(gH_STR.Value, 0, 0, null);
                return true;
            }

            // From int-age
            if (source is int ghINT)
            {
                Value = new DM_Person(string.Empty, ghINT, 0, null);
                return true;
            }

            // From GH_INT-age
            GH_Integer gH_INT = source as GH_Integer;
            if (gH_INT != null)
            {
                Value = new DM_Person(string.Empty, gH_INT.Value, 0, null);
                return true;
            }

            // From double array
            double[] ghMONEY = source as double[];
            if (ghMONEY != null)
            {
                Value = new DM_Person(string.Empty, 0, 0, ghMONEY);
                return true;
            }

            // From GH_Number
            GH_Number[] gH_NUM = source as GH_Number[];
            // Each GH_Number is copied into a new array, so the person does not share storage with
            // the source goo list.
            if (gH_NUM != null)
            {
                double[] temp = new double[gH_NUM.Length];
                for(int i = 0; i < gH_NUM.Length; i++)
                    temp[i] = gH_NUM[i].Value;

                Value = new DM_Person(string.Empty, 0, 0, temp);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Converts the DM_PersonGoo instance to a different type.
        /// </summary>
        /// <typeparam name="TQ">The target type to convert to.</typeparam>
        /// <param name="target">The converted value.</param>
        /// <returns>True if the conversion is successful; otherwise, false.</returns>
        public override bool CastTo<TQ>(ref TQ target)
        {
            // An empty wrapper reports failure for every target type.
            if (Value == null) return false;

            // To String
            if (typeof(TQ) == typeof(string))
            {
                target = (TQ)(object)Value.Name;
                return true;
            }

            // To GH_String
            if (typeof(TQ) == typeof(GH_String))
            {
                target = (TQ)(object)new GH_String(Value.Name);
                return true;
            }

            // To Age
            if (typeof(TQ) == typeof(int))
            {
                target = (TQ)(object)Value.Age;
                return true;
            }

            // To GH_Age
            if (typeof(TQ) == typeof(GH_Integer))
            {
                target = (TQ)(object)new GH_Integer(Value.Age);
                return true;
            }

            // To Double
            if (typeof(TQ) == typeof(double))
            {
                target = (TQ)(object)(double)Value.Age;
                return true;
            }

            // To GH_Number
            if (typeof(TQ) == typeof(GH_Number))
            {
                target = (TQ)(object)new GH_Number(Value.Age);
                return true;
            }

            // To Money
            if (typeof(TQ) == typeof(double[]))
            {
                target = (TQ)(object)Value.Money;
                return true;
            }

            // To GH_Number for Money
            if (typeof(TQ) == typeof(GH_Number[]))
            {
                // When Money is null the cast still succeeds and the target becomes null.
                target = (TQ)(object)(Value.Money == null
                    ? null
                    : Array.ConvertAll(Value.Money, m => new GH_Number(m)));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the DM_PersonGoo instance to a serialization stream.
        /// </summary>
        /// <param name="writer">The serialization writer.</param>
        /// <returns>True if the serialization is successful; otherwise, false.</returns>
        public override bool Write(GH_IWriter writer)
        {
            // Zero ages and years and null fields are skipped. Read fills missing keys with 0 or
            // null, so these round-trip to the same values.
            if (Value != null)
            {
                if (Value.Name != null)
                    writer.SetString(IoTextKey, Value.Name);
                if (Value.Age != 0)
                    writer.SetInt32(IoAgeKey, Value.Age);
                if (Value.Year != 0)
                    writer.SetInt32(IoYearKey, Value.Year);
                if (Value.Money != null)
                    writer.SetDoubleArray(IoMoneyKey, Value.Money);
            }
            return true;
        }

        /// <summary>
        /// Reads the DM_PersonGoo instance from a serialization stream.
        /// </summary>
        /// <param name="reader">The serialization reader.</param>
        /// <returns>True if the deserialization is successful; otherwise, false.</returns>
        public override bool Read(GH_IReader reader)
        {
            // Each key is optional. A missing key leaves the default here, matching what Write
            // omits.
            string name = null;
            if (reader.ItemExists(IoTextKey))
                name = reader.GetString(IoTextKey);

            int age = 0;
            if (reader.ItemExists(IoAgeKey))
                age = reader.GetInt32(IoAgeKey);

            int year = 0;
            if (reader.ItemExists(IoYearKey))
                year = reader.GetInt32(IoYearKey);

            double[] money = null;
            if (reader.ItemExists(IoMoneyKey))
                money = reader.GetDoubleArray(IoMoneyKey);

            // A new DM_Person always replaces the current Value, even when the reader held none of
            // the keys.
            Value = new DM_Person(name, age, year, money);
            return true;
        }
        #endregion
    }
}
