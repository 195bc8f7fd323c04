using System.Collections.Generic;
using StoveMiniJSON;
using StoveSDK;
using Xunit;

public class StoveSignInTests
{
    static Dictionary<string, object> Call(StoveAPI api)
    {
        return (Dictionary<string, object>)Json.Deserialize(StoveNativeWrapper.invoke(api, null, "r1"));
    }

    static long Code(Dictionary<string, object> result)
    {
        return (long)result["return_code"];
    }

    // The dummy keeps its state in statics, as the SDK's native side would: each run starts fresh.
    static void Fresh()
    {
        foreach (var name in new[] { "bInit", "bLogin", "bSetCharacter" })
            typeof(StoveDummy).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
    }

    [Fact]
    public void SignInFlowRunsThroughTheDummy()
    {
        Fresh();
        Assert.Equal((long)StoveResultCode.ERROR_NOT_INIT, Code(Call(StoveAPI.LOGIN)));
        Assert.Equal((long)StoveResultCode.SUCCESS, Code(Call(StoveAPI.INITIALIZE)));

        var login = Call(StoveAPI.LOGIN);
        Assert.Equal((long)StoveResultCode.SUCCESS, Code(login));
        var info = (Dictionary<string, object>)login["login_info"];
        Assert.Equal("tester@mail.example", info["member_id"]);
        Assert.Equal(10000123456L, info["member_no"]);

        Assert.Equal((long)StoveResultCode.ERROR_ALREADY_LOGIN, Code(Call(StoveAPI.LOGIN)));
        Assert.Equal((long)StoveResultCode.SUCCESS, Code(Call(StoveAPI.LOGOUT)));
        Assert.Equal((long)StoveResultCode.SUCCESS, Code(Call(StoveAPI.LOGIN)));
        Fresh();
    }
}
