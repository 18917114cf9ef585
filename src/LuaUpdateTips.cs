/*
 * Loads the LuaUpdateTips object from the tips path and puts the given string into the first Text
 * component under it.
 */
using UnityEngine;
using UnityEngine.UI;
using AlroZa;

public class LuaUpdateTips
{
    private Text text;
    
    public void Init(string content)
    {
        GameObject obj = ResourceManager.LoadGameObjectResource("LuaUpdateTips",Constant.TIPS_PATH,true);
        text = obj.GetComponentInChildren<Text>();
        text.text = content;
    }
}
