/*
 * Abstract base for views that UIManager loads: subclasses implement initialization, showing and
 * hiding.
 */
using UnityEngine;

namespace AlroZa
{
    public abstract class UIView : MonoBehaviour
    {
        public abstract void Init(params object[] args);//初始化
        public abstract void OnShow();//打开
        public abstract void OnHide();//关闭

    }
}
