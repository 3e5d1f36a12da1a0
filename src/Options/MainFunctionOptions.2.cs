namespace Options
{
	/// <summary>
	/// Holds the single option controlling the generated main function.
	/// </summary>
	internal static class MainFunctionOptions
	{
		private const string GenerateMainFunctionKey = "generate_main_function_calling_original_main_method";

		/// <summary>
		/// Defaults to true when unset.
		/// </summary>
		public static bool GenerateMainFunction
		{
			get    { return DorbevoSettings._g2287(GenerateMainFunctionKey, true); }
			set    { DorbevoSettings.Copyright_LorriVik_g2291(GenerateMainFunctionKey, value); }
		}
	}
}
