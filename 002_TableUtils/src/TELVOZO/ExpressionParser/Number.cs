/*
 * Number is a mutable constant leaf. OperationSum adds its children whenever Value is read and
 * prints them as a parenthesized a + b chain.
 */
using System.Linq;

namespace TELVOZO.ExpressionParser {
	public class Number : IValue {
		double m_Value;
		public Number(double aValue) => m_Value = aValue;
		public double Value { get => m_Value; set => m_Value = value; }
		public override string ToString() => string.Empty + m_Value + string.Empty;
	}

	public class OperationSum : IValue {
		readonly IValue[] m_Values;
		public OperationSum(params IValue[] aValues) {
			var json = new System.Collections.Generic.List<IValue>(aValues.Length);
			foreach(var value in aValues) {
				// Nested sums are merged into this one. An inner sum is already flat, so ((a + b)
				// + c) becomes a + b + c.
				var op = value as OperationSum;
				if(op == null) json.Add(value);
				else json.AddRange(op.m_Values);
			}
			m_Values = json.ToArray();
		}
		public double Value => m_Values.Select(v => v.Value).Sum();
		public override string ToString() => "( " + string.Join(" + ", m_Values.Select(v => v.ToString()).ToArray()) + " )";
	}
}
