namespace TELVOZO.ExpressionParser {
	public interface IValue {
		double Value { get; }
	}
}
