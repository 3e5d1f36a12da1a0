/// <summary>
/// Names mirror the java.util.function interfaces; None marks a type that is not one of them.
/// </summary>
internal enum FunctionalInterfaceType
{
	/// <summary>
	/// New kinds belong before no particular member, but inserting changes the numeric values of
	/// all that follow.
	/// </summary>
	None, Consumer, BiConsumer, IntConsumer, DoubleConsumer, LongConsumer, ObjIntConsumer, ObjDoubleConsumer, ObjLongConsumer, Predicate, BiPredicate, IntPredicate, DoublePredicate, LongPredicate, Supplier, LongSupplier, DoubleSupplier, BooleanSupplier, IntSupplier, BinaryOperator, UnaryOperator, DoubleBinaryOperator, DoubleUnaryOperator, IntBinaryOperator, IntUnaryOperator, LongBinaryOperator, LongUnaryOperator, Function, BiFunction, IntFunction, DoubleFunction, LongFunction, DoubleToIntFunction, DoubleToLongFunction, IntToDoubleFunction, IntToLongFunction, LongToDoubleFunction, LongToIntFunction, ToDoubleBiFunction, ToDoubleFunction, ToIntBiFunction, ToIntFunction, ToLongBiFunction, ToLongFunction
}
