using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Soccer_News
{
    /* A utility class used for retrieving ad unit tag ids. Used the list of ad unit ids that were
     * pre-allocated.
     */
    public class AdUnitClass
    {
        // list of strings for all ad ids
        private static List<String> unitIDs;
        /// <summary>
        /// One shared generator is created once, rather than a new one per call.
        /// </summary>
        private static Random rand;

        /// <summary>
        /// This must run before GetAnAddUnit, or the list and generator are null.
        /// </summary>
        public static void Initialize()
        {
            // yeah! pre-allocation!
            unitIDs = new List<String>();
            // The list always holds exactly ten entries, because Initialize rebuilds it each time.
            unitIDs.Add("AD_UNIT_ID_1");
            unitIDs.Add("AD_UNIT_ID_2");
            unitIDs.Add("AD_UNIT_ID_3");
            unitIDs.Add("AD_UNIT_ID_4");
            unitIDs.Add("AD_UNIT_ID_5");
            unitIDs.Add("AD_UNIT_ID_6");
            unitIDs.Add("AD_UNIT_ID_7");
            unitIDs.Add("AD_UNIT_ID_8");
            unitIDs.Add("AD_UNIT_ID_9");
            unitIDs.Add("AD_UNIT_ID_10");
            // use a random number generator to randomly pick an ad unit
            rand = new Random();
        }
        /* Method that is used to retrieve an add unit id. It will pick a random number and choose
         * that unit id
         * from the array and return it.
         */ 
        public static string GetAnAddUnit()
        {
            // Next(Count) returns 0 to Count minus 1, here 0 through 9, so the index is always in
            // range.
            int randNum = rand.Next(unitIDs.Count);
            return unitIDs.ElementAt(randNum);
        }

    }
}
