/*
 * Holds one phrase text; the field carries no CSVName attribute.
 */
using GalraLio.MyGym.DataProcessing.CSV;
using UnityEngine;

namespace GalraLio.MyGym.Data
{
    public class PersonPhrase
    {
        public string phrase_text;
    }
}
