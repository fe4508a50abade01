/*
 * One CSV row of a person name, with separate Male and Female flags, so a name can be marked for
 * either sex or both.
 */
using GalraLio.MyGym.DataProcessing.CSV;
using UnityEngine;

namespace GalraLio.MyGym.Data
{
    public class PersonName
    {
        public int id;

        [CSVName("Name")]
        public string name;

        [CSVName("Male")]
        public bool male;

        [CSVName("Female")]
        public bool female;
    }
}
