/*
 * Exposes the generate-main-function setting through DorbevoSettings, with true as the getter's
 * fallback argument.
 */
namespace Options {
internal static class MainFunctionOptions
{
#region Private Member Variables

    private const string GenerateMainFunctionKey = "generate_main_function_calling_original_main_method";
#endregion

#region Public Properties

    public static bool GenerateMainFunctionCallingOriginalMainMethod
    {
    	get
    	{
    		return DorbevoSettings.GetBoolean(GenerateMainFunctionKey, true);
    	}

        set
        {
            DorbevoSettings.SetBoolean(GenerateMainFunctionKey, value);
        }
    }

		/// <summary>
		/// Uses the same GenerateMainFunctionKey as the property above, so both names read and
		/// write one setting.
		/// </summary>
		public static bool GenerateMainFunction
		{
			get    { return DorbevoSettings.GetBoolean(GenerateMainFunctionKey, true); }
			set    { DorbevoSettings.SetBoolean(GenerateMainFunctionKey, value); }
		}
#endregion
}
}
