/*
 * Tests UIManager's window life cycle using a prefab written as JSON and a Lua script of the same
 * name whose Start and OnDestroy append to a Lua log table. It also checks LuaUpdateTips text,
 * Lang translation with LangText, and UITest forwarding pointer events to the object beneath it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using AlroZa;
using RenteNor.I18n;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UITests
{
    public UITests()
    {
        Scene.New();
    }

    [Fact]
    public void WindowsAreShownHiddenCreatedAndDestroyed()
    {
        // gameObjectsDic is static and keeps layers from earlier tests, so it is cleared first.
        UIManager.gameObjectsDic.Clear();
        GameObject root = new GameObject("UI");
        root.AddComponent<UIManager>();
        // Init registers the named layers Main and Pop under the root, and windows are parented to
        // them by name.
        UIManager.Init(root.transform, "Main", "Pop");
        Directory.CreateDirectory(Application.dataPath + "/Resources/UI");
        File.WriteAllText(Application.dataPath + "/Resources/UI/Login.prefab", "{\"name\": \"Login\", \"components\": [], \"children\": []}");
        Scene.Lua("log = {}");
        Scene.Script("Login", "return { Start = function(self) table.insert(log, 'Start') end, OnDestroy = function(self) table.insert(log, 'OnDestroy') end }");

        LuaView view = UIManager.ShowWindow("login", "UI/Login", "Main");
        Assert.True(UIManager.WindowIsShow("login"));
        Assert.Same(UIManager.gameObjectsDic["Main"].transform, view.transform.parent);
        Assert.NotNull(view.GetComponent<LuaBehaviour>().luaObj);
        // Start runs on the next frame, not inside ShowWindow.
        Scene.Frames(1);
        Assert.Equal("Start", Scene.Run("return table.concat(log, ',')")[0]);
        // Showing a window that is already shown returns null.
        Assert.Null(UIManager.ShowWindow("login", "UI/Login", "Main"));

        UIManager.HideWindow("login");
        Assert.False(UIManager.WindowIsShow("login"));
        // Hiding deactivates the object but keeps the window.
        Assert.False(view.gameObject.activeSelf);
        // CreatWindow builds the window without showing it.
        Assert.True(UIManager.CreatWindow("pop", "UI/Login", "Pop"));
        Assert.True(UIManager.HadWindow("pop"));
        Assert.False(UIManager.WindowIsShow("pop"));
        UIManager.ShowWindow("pop", "UI/Login", "Pop");
        UIManager.HideAllWindow();
        Assert.False(UIManager.WindowIsShow("pop"));

        UIManager.ShowWindow("login", "UI/Login", "Main");
        UIManager.DestroyWindow("login");
        // DestroyWindow removes the entry at once; the object and its OnDestroy go only after a
        // frame runs.
        Assert.False(UIManager.HadWindow("login"));
        Scene.Frames(1);
        Assert.Equal("Start,OnDestroy", Scene.Run("return table.concat(log, ',')")[0]);
        // Unity's overloaded == makes a destroyed object compare equal to null.
        Assert.True(view == null);

        UIManager.Instance.Clear();
        Assert.False(UIManager.HadWindow("pop"));
        Scene.Frames(1);
        // After Clear and one frame, no window objects remain under the Pop layer.
        Assert.Equal(0, UIManager.gameObjectsDic["Pop"].transform.childCount);
        LuaView again = UIManager.ShowWindow("pop", "UI/Login", "Pop");
        Assert.Same(UIManager.gameObjectsDic["Pop"].transform, again.transform.parent);
        Scene.Frames(1);
        // Showing again rebuilds the window, so Start runs a second time.
        Assert.Equal("Start,OnDestroy,Start", Scene.Run("return table.concat(log, ',')")[0]);
        UIManager.DestroyWindow("pop");

        Assert.NotNull(UIManager.Load<LuaView>("UI/Login"));
        // An unregistered layer name throws KeyNotFoundException.
        Assert.Throws<KeyNotFoundException>(() => UIManager.ShowWindow("other", "UI/Login", "Top"));
        Assert.ThrowsAny<Exception>(() => UIManager.ShowWindow("missing", "UI/Missing", "Main"));
        // A failed load leaves no window entry behind.
        Assert.False(UIManager.HadWindow("missing"));
    }

    [Fact]
    public void UpdateTipsShowTheirText()
    {
        LuaUpdateTips tips = new LuaUpdateTips();
        tips.Init("Updating");
        // The label is held in a private field, so reflection is used to read it.
        Text text = (Text)typeof(LuaUpdateTips).GetField("text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tips);
        Assert.Equal("Updating", text.text);
        Assert.True(text.gameObject.activeInHierarchy);
    }

    [Fact]
    public void LangTranslatesKeysAndLangTextItsText()
    {
        Assert.Equal("Start", Lang.Instance.translate("start"));
        // A key with no translation comes back unchanged.
        Assert.Equal("absent", Lang.Instance.translate("absent"));
        Assert.Equal(new[] { "Alice", "Bob" }, Lang.Instance.LangNames.names);
        GameObject label = new GameObject("Label");
        label.AddComponent<Text>().text = "loading";
        label.AddComponent<LangText>();
        // Adding LangText replaces the existing text with its translation and sets the font.
        Assert.Equal("Loading...", label.GetComponent<Text>().text);
        Assert.Equal("ever-story", label.GetComponent<Text>().font.name);
    }

    private class Recorder : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, ISubmitHandler
    {
        public List<string> calls = new List<string>();
        public void OnPointerDown(PointerEventData eventData) { calls.Add("down"); }
        public void OnPointerUp(PointerEventData eventData) { calls.Add("up"); }
        public void OnPointerClick(PointerEventData eventData) { calls.Add("click"); }
        public void OnSubmit(BaseEventData eventData) { calls.Add("submit"); }
    }

    [Fact]
    public void UITestPassesPointerEventsToTheOthersUnderThePointer()
    {
        EventSystem eventSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
        GameObject top = new GameObject("Top");
        UITest pass = top.AddComponent<UITest>();
        Recorder own = top.AddComponent<Recorder>();
        Recorder below = new GameObject("Below").AddComponent<Recorder>();
        PointerEventData data = new PointerEventData(eventSystem);
        data.pointerCurrentRaycast = new RaycastResult { gameObject = top };

        pass.OnPointerDown(data);
        pass.OnPointerUp(data);
        pass.OnPointerClick(data);
        // Down, up and click all reach the object below, and the click is also delivered there as
        // a submit. The Recorder on the same object as UITest receives nothing.
        Assert.Equal(new[] { "down", "up", "click", "submit" }, below.calls);
        Assert.Empty(own.calls);

        GameObject label = new GameObject("Label");
        label.transform.SetParent(top.transform);
        // A hit on a child of the UITest object is still forwarded; only click and submit are
        // added because only OnPointerClick is called.
        data.pointerCurrentRaycast = new RaycastResult { gameObject = label };
        pass.OnPointerClick(data);
        Assert.Equal(new[] { "down", "up", "click", "submit", "click", "submit" }, below.calls);
        Assert.Empty(own.calls);
    }
}
