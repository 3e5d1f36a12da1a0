/// <summary>
/// Five constants, Round through None; zero, the default, is Round.
/// </summary>
internal enum BracketType
{
	Round, Square, Curly, Angle, None
}
