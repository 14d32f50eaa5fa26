/*
 * A ribbon command that carries a reference to a study. Both constructors store the given study,
 * and the second also passes a name and owner type to the base command. The study can be replaced
 * later through Study.
 */
using System;
using System.Windows;
using SelreVel.Ribbon;

namespace SelreVel.Studies {
    public class StudyCommand : RibbonCommand {

        public StudyCommand(Study study) 
			: base() {
			_study = study;
        }

        public StudyCommand(Study study, string name, Type ownerType)
			: base(name, ownerType) {
			_study = study;
        }

		private Study _study;
		public Study Study {
			get { return _study; }
			set { _study = value; }
		}
    }

}
