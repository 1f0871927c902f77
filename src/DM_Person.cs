/*
 * Builds and unpacks a person record in Grasshopper. A creator component reads a name, age, year
 * and a list of money values, builds a DM_Person and outputs it wrapped in a DM_PersonGoo. A
 * reader component takes such a goo and splits its fields back onto separate outputs.
 * DM_PersonParameter is a persistent parameter typed to DM_PersonGoo whose value prompts always
 * cancel. All three objects use hidden exposure, so they are not shown on the component toolbar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENRITIA;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;


namespace RENRITIA.DMComponent
{
    public class PersonCreateGhc : GH_Component
    {
        public override GH_Exposure Exposure => GH_Exposure.hidden;


        public PersonCreateGhc() : base("PersonCreate", "PersonCreate", "Description", "RENRITIA", "Person") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Every input has a default, so the component yields a person even with nothing wired:
            // Tom, 39, 1982 and money 2000 and 3000.
            pManager.AddTextParameter("Name", "Name", "Person's name", GH_ParamAccess.item, "Tom");
            pManager.AddIntegerParameter("Age", "Age", "Person's age", GH_ParamAccess.item, 39);
            pManager.AddIntegerParameter("Year", "Year", "Person's year", GH_ParamAccess.item, 1982);
            // List access means all money values on the branch arrive together and end up as one
            // array on the person.
            pManager.AddNumberParameter("Money", "Money", "Person's money", GH_ParamAccess.list, new List<double> { 2000, 3000 });
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Person", "Person", "Person Class", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string name = null;
            int age = 0;
            int year = 0;
            List<double> list = new List<double>();

            // Any input that yields no data ends the solve early, leaving the Person output empty
            // for this iteration.
            if (!DA.GetData<string>(0, ref name)) return;
            if (!DA.GetData<int>(1, ref age)) return;
            if (!DA.GetData<int>(2, ref year)) return;
            if (!DA.GetDataList<double>(3, list)) return;

            // Converted because the DM_Person constructor is called with a double array, not the
            // list.
            double[] Money = list.ToArray();

            DM_Person person = new DM_Person(name, age, year, Money);

            // Wrapping in goo lets the person travel through the generic output to other
            // components.
            DM_PersonGoo goo = new DM_PersonGoo(person);
            DA.SetData(0, goo);
        }

        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// This GUID identifies the component in saved definitions, so changing it orphans existing
        /// instances.
        /// </summary>
        public override Guid ComponentGuid => new Guid("908ced01-285c-40f4-ae92-abbe6e5d72b6");
    }

    public sealed class DM_PersonParameter : GH_PersistentParam<DM_PersonGoo>
    {
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        public DM_PersonParameter()
            : this("PersonParam", "Person", "A collection of Person data", "RENRITIA", "Person") { }

        public DM_PersonParameter(GH_InstanceDescription tag) : base(tag) { }

        public DM_PersonParameter(string name, string nickname, string description,
          string category, string subcategory) : base(name, nickname, description, category, subcategory) { }

        public override Guid ComponentGuid => new Guid("7af94298-84a5-4d36-b282-bd66511f7f2a");

        /// <summary>
        /// Returning cancel makes the set-one and set-multiple menu prompts do nothing, so
        /// persistent values cannot be entered by hand.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref DM_PersonGoo value)
        {

            return GH_GetterResult.cancel;
        }

        protected override GH_GetterResult Prompt_Plural(ref List<DM_PersonGoo> values)
        {
            return GH_GetterResult.cancel;
        }
    }

    public class PersonReaderGhc : GH_Component
    {
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        public PersonReaderGhc() : base("PersonReader", "PersonReader", "Description", "RENRITIA", "Person") { }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Person", "Person", "input Person class", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "Name", "Person's name", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Age", "Age", "Person's age", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Year", "Year", "Person's year", GH_ParamAccess.item);
            pManager.AddNumberParameter("Money", "Money", "Person's money", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Starts from an empty goo that GetData overwrites; if the input has no data, the
            // method returns before any field is read.
            DM_PersonGoo goo = new DM_PersonGoo();

            if (!DA.GetData<DM_PersonGoo>(0, ref goo)) return;

            string name = goo.Value.Name;
            int age = goo.Value.Age;
            int year = goo.Value.Year;
            double[] Money = goo.Value.Money;
            List<double> list = new List<double>();
            // The array is copied into a list for SetDataList, which emits each money value as a
            // separate item on output 3.
            list.AddRange(Money);

            DA.SetData(0, name);
            DA.SetData(1, age);
            DA.SetData(2, year);
            DA.SetDataList(3, list);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("c4fbd934-7523-4ea8-b6df-0e9cd7199ea8");
    }

}
