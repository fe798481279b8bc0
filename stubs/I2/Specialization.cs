// Stand-in for I2 Localization (I2.Loc): SpecializationManager. Only the general specialization
// exists here, so every term uses its plain translation.
using System.Collections.Generic;

namespace I2.Loc
{
	public class SpecializationManager
	{
		public static SpecializationManager Singleton = new SpecializationManager();

		public List<string> mSpecializations = new List<string>();
		public string mActiveSpecialization = "Any";

		public void InitializeSpecializations()
		{
			mSpecializations = new List<string> { "Any" };
			mActiveSpecialization = "Any";
		}
	}
}
