using System;
using System.Collections.Generic;

namespace SelreVel.Studies {
    public static class StudyFactory
    {
        private static Dictionary<Type, Study> _defaults = new Dictionary<Type, Study>();

		/// <summary>
		/// Creates a copy of the default study for the specified type,
		/// or a new instance of the type.
		/// </summary>
		public static Study CreateStudy(Type type) {
			if (_defaults.ContainsKey(type)) {
				return _defaults[type].Copy();
			}
			return Activator.CreateInstance(type) as Study;
		}
    }

}
