/*
 * A display collection of study groups that adds nothing to its base.
 */
using SelreVel.Studies;
using SelreVel.Charts.DataModels;

namespace SelreVel.Charts.Models
{
	public class StudyGroupCollection : DisplayCollection<StudyGroup>
	{
    public StudyGroupCollection()
		{
		}
	}
}
