/// <summary>
/// Three constants; the zero default value is ListType.
/// </summary>
internal enum CollectionKind { ListType, DictionaryType, ArrayType }
