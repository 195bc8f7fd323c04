using TELVOZO.ExpressionParser;
using Xunit;

public class ExpressionParserTests
{
    [Fact]
    public void NestedSumsAreFlattenedAndAdded()
    {
        var inner = new OperationSum(new Number(2), new Number(3));
        var sum = new OperationSum(new Number(1), inner, new Number(4));
        Assert.Equal(10, sum.Value);
        Assert.Equal("( 1 + 2 + 3 + 4 )", sum.ToString());
    }
}
