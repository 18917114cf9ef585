namespace AlroZa
{
    /// <summary>
    /// A window driven by a Lua script: Init binds the script named by args[0] to the object's LuaBehaviour.
    /// </summary>
    public class LuaView : UIView
    {
        public bool isShowing;

        public override void Init(params object[] args)
        {
            if (args.Length > 0)
            {
                string luaPath = args[0].ToString();
                if (luaPath.EndsWith(".lua"))
                {
                    luaPath = luaPath.Substring(0, luaPath.Length - 4);
                }
                GetComponent<LuaBehaviour>().LoadLuaFile(luaPath);
            }
        }

        public override void OnShow()
        {
            isShowing = true;
            gameObject.SetActive(true);
        }

        public override void OnHide()
        {
            isShowing = false;
            gameObject.SetActive(false);
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }
    }
}
