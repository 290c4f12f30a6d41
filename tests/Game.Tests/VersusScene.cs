// Test helper: the versus scene (build index 4), as blank objects where VersusScreenManager looks.
using UnityEngine;
using UnityEngine.UI;
using static MenuObjects;

static class VersusScene
{
    public static VersusScreenManager Build(float waitLength)
    {
        var vsm = new GameObject("VersusScreenManager").AddComponent<VersusScreenManager>();
        vsm.waitLength = waitLength;

        var ui = new GameObject("UI").transform;
        Child<Animator>(Child(ui).transform);
        Child<Animator>(Child(ui).transform);
        Child(ui);
        Child<Text>(ui);
        Child<Text>(ui);
        Pageflip(ui);
        Child<Animator>(ui, false);
        return vsm;
    }
}
