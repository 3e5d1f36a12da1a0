/// <summary>
/// Supplies fixed Python source text, and the class and method names used inside it, as static
/// get-only properties whose strings are rebuilt on every read. The class texts splice in the name
/// properties, so code that emits calls through the same properties stays in step with the emitted
/// definitions. Emitted lines are separated by a lone "\r".
/// </summary>
static class HelperClasses
    {

        static public string CloseableInterfaceFileName
        {
            get { return "closeable_interface.py"; }
        }
        static public string ClosesableInterfaceClassName
        {
            get { return "Closeable"; }
        }
        static public string CloseableInterfaceClassText
        {
            // Emits a class whose close method does nothing, indented four spaces, with no
            // trailing line break.
            get { return "class " + ClosesableInterfaceClassName + ":\r    def close(self):\r        pass"; }
        }

        static public string ArrayHelperClassName
        {
            get { return "Arrays"; }
        }
        static public string ArrayHelperCopyOfMethodName
        {
            get { return "copy_of"; }
        }

        static public string ArrayHelperClassText
        {
            get 
            {
                // copy_of either pads or cuts the list. For lst [1, 2], length 4 and default 0,
                // out[4:] gets [0, 0], giving [1, 2, 0, 0]. For lst [1, 2, 3] and length 1 the
                // range is empty, so out[1:] = [] leaves [1]. fill takes either a single value for
                // the whole list or from, to and value.
                return
                "# ---------------------------------------------------------------------------------------------------------\r" +

                "# Copyright © " + CopyrightInfo.CopyrightYearRange(App.ProductName) + " Northwind Code Works, Inc.\r" +
                "# This class can be used by anyone provided that the copyright notice remains intact.\r" +
                "#\r" +
                "# This class is used to replace some calls to java.util.Arrays methods with the Python equivalent.\r" +
                "# ---------------------------------------------------------------------------------------------------------\r" +
                "class " + ArrayHelperClassName + ":\r" +
                "    @staticmethod\r" +
                "    def " + ArrayHelperCopyOfMethodName + "(lst, length, default):\r" +
                "        out = lst.copy()\r" +
                "        out[length:] = [default for _ in range(length - len(lst))]\r" +
                "        return out\r\r" +

                "    @staticmethod\r" +
                "    def fill(lst, *args):\r" +
                "        from_index, to_index, value = (0, len(lst)) + args if len(args) == 1 else args\r" +
                "        for i in range(from_index, to_index):\r" +
                "            lst[i] = value\r";
            }
        }
    }
