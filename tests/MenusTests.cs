using System;
using UnityEngine;
using Xunit;

public class MenusTests : GameTest
{
    [Fact]
    public void J3_1_BackKeyGoesToTheLowestPriorityFirst()
    {
        EscapeHandler escape = EscapeHandler.Instance;
        EngineHost.Frame();
        int page = 0, menu = 0;
        escape.Register(5, () => menu++);
        escape.Register(2, () => page++);

        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Assert.Equal(1, page);
        Assert.Equal(0, menu);

        escape.UnRegister(2);
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Assert.Equal(1, page);
        Assert.Equal(1, menu);
    }
}
