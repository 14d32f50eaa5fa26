/*
 * Options for adding a study; its public fields are false and 0 until set.
 */
using System;

namespace SelreVel.Charts.ViewModels
{
    public class AddStudyOptions
    {
        public Boolean AutoAddSubStudy;
        public Boolean IsSubStudy;
        public int ParentPanelIndex;
        public int ParentStudyIndex;
    }
}
