/*
 * Exposes naming-style settings as static properties over DorbevoSettings, with one private key
 * each; the two booleans pass true as the fallback argument.
 */
namespace Options {
internal static class NamingOptions
{
#region Private Member Variables

    private const string UnderscoresForPrivateKey = "underscores_for_private";
    private const string AllCapsConstantsKey = "all_caps_constants";
    private const string AllCapsEnumItemNamesKey = "all_caps_enum_item_names";
#endregion

#region Public Properties

    /// <summary>
    /// Stored as an integer through GetInteger and SetInteger rather than as a boolean, with 1 as
    /// the fallback argument, so it can carry more than two values.
    /// </summary>
    public static int UnderscoresForPrivate
    {
        get
        {
            return DorbevoSettings.GetInteger(UnderscoresForPrivateKey, 1);
        }

        set
        {
            DorbevoSettings.SetInteger(UnderscoresForPrivateKey, value);
        }
    }

    public static bool AllCapsConstants
    {
    	get
    	{
    		return DorbevoSettings.GetBoolean(AllCapsConstantsKey, true);
    	}

        set
        {
            DorbevoSettings.SetBoolean(AllCapsConstantsKey, value);
        }
    }

    public static bool AllCapsEnumItemNames
    {
    	get
    	{
    		return DorbevoSettings.GetBoolean(AllCapsEnumItemNamesKey, true);
    	}

        set
        {
            DorbevoSettings.SetBoolean(AllCapsEnumItemNamesKey, value);
        }
    }
#endregion
}
}
