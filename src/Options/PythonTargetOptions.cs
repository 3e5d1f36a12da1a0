namespace Options
{
	/// <summary>
	/// Persisted options that shape the generated Python output.
	/// </summary>
	internal static class PythonTargetOptions
	{
		private const string ClassesExplicitlyInheritObjectKey = "classes_explicitly_inherit_object";

		public static bool ClassesExplicitlyInheritObject
		{
			get    { return DorbevoSettings._g2287(ClassesExplicitlyInheritObjectKey, false); }
			set    { DorbevoSettings.Copyright_LorriVik_g2291(ClassesExplicitlyInheritObjectKey, value); }
		}

		private const string UnderscoresForPrivateKey = "underscores_for_private";

		/// <summary>
		/// Count of leading underscores for private members; defaults to 2. The setter stores any
		/// int without range checks.
		/// </summary>
		public static int UnderscoresForPrivate
		{
			get    { return DorbevoSettings._g2288(UnderscoresForPrivateKey, 2); }
			set    { DorbevoSettings._g2292(UnderscoresForPrivateKey, value); }
		}

		private const string AllCapsConstantsKey = "all_caps_constants";

		public static bool AllCapsConstants
		{
			get    { return DorbevoSettings._g2287(AllCapsConstantsKey, false); }
			set    { DorbevoSettings.Copyright_LorriVik_g2291(AllCapsConstantsKey, value); }
		}
	}
}
