using System.Collections.Generic;
using System.Text;

/// <summary>
/// The Python modules that the converted code turned out to need; a top-level pass writes their
/// imports at the start of its output.
/// </summary>
internal sealed class RequiredImports
{
    private bool _typing, _enum, _math, _copy, _datetime, _random;
    private readonly List<string> _typeVariables = new List<string>();

    public void AddTyping() { _typing = true; }
    public void AddEnum() { _enum = true; }
    public void AddMath() { _math = true; }
    public void AddCopy() { _copy = true; }
    public void AddDateTime() { _datetime = true; }
    public void AddRandom() { _random = true; }

    /// <summary>
    /// A class with type parameters derives from Generic[...], which needs each parameter as a
    /// TypeVar.
    /// </summary>
    public void AddGeneric()
    {
        _typing = true;
    }

    public void AddTypeVariable(string name)
    {
        _typing = true;
        if (!_typeVariables.Contains(name))
            _typeVariables.Add(name);
    }

    /// <summary>
    /// Puts the imports, then one blank line, before the code.
    /// </summary>
    public void WriteImports(StringBuilder output)
    {
        var imports = new StringBuilder();
        if (_enum) imports.Append("from enum import Enum\r\n");
        if (_typing) imports.Append("from typing import *\r\n");
        if (_copy) imports.Append("import copy\r\n");
        if (_datetime) imports.Append("import datetime\r\n");
        if (_random) imports.Append("import random\r\n");
        if (_math) imports.Append("import math\r\n");
        foreach (string name in _typeVariables)
            imports.Append(name + " = TypeVar(\"" + name + "\")\r\n");
        if (imports.Length > 0)
            output.Insert(0, imports.Append("\r\n").ToString());
    }
}
