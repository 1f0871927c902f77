namespace RENRITIA
{
    /// <summary>
    /// Represents a person with their name, age, year, and money.
    /// </summary>
    public sealed class DM_Person
    {
        /// <summary>
        /// These are plain fields with no validation. DM_PersonGoo.IsValid and Write define what
        /// counts as a usable value.
        /// </summary>
        private string name;
        private int age;
        private int year;
        /// <summary>
        /// The array is stored by reference in both the constructor and the setter, so changes made
        /// through the caller's array show up here.
        /// </summary>
        private double[] money;

        /// <summary>
        /// Gets or sets the name of the person.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets the age of the person.
        /// </summary>
        public int Age
        {
            get { return age; }
            set { age = value; }
        }

        /// <summary>
        /// Gets or sets the year of the person.
        /// </summary>
        public int Year
        {
            get { return year; }
            set { year = value; }
        }

        /// <summary>
        /// Gets or sets the money of the person.
        /// </summary>
        public double[] Money
        {
            get { return money; }
            set { money = value; }
        }

        /// <summary>
        /// Default constructor for the DM_Person class.
        /// </summary>
        public DM_Person() { }

        /// <summary>
        /// Constructor for the DM_Person class.
        /// </summary>
        /// <param name="Name">The name of the person.</param>
        /// <param name="Age">The age of the person.</param>
        /// <param name="Year">The year of the person.</param>
        /// <param name="Money">The money of the person.</param>
        public DM_Person(string Name, int Age, int Year, double[] Money)
        {
            name = Name;
            age = Age;
            year = Year;
            money = Money;
        }

        /// <summary>
        /// Returns a string representation of the DM_Person object.
        /// </summary>
        /// <returns>A string representation of the DM_Person object.</returns>
        public override string ToString()
        {
            // The text is always the fixed type name and never includes field values.
            return string.Format("DM_Person");
        }
    }
}
