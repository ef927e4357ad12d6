/*
 * Extends Unity's InputField so other code can tell when a deselect or a disable is in progress.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Beldavik.Console.UI
{
    /// <summary>
    /// InputField派生クラス
    /// </summary>
    public class InputField : UnityEngine.UI.InputField
    {
        /// <summary>
        /// 選択が解除されているかどうか
        /// </summary>
        public bool IsDeselecting
        {
            get;
            private set;
        }

        /// <summary>
        /// 無効化されているかどうか
        /// </summary>
        public bool IsBeingDisabled
        {
            get;
            private set;
        }

        /// <summary>
        /// UIのセレクトが解除されたとき
        /// </summary>
        /// <param name="eventData">イベント情報</param>
        public override void OnDeselect(BaseEventData eventData)
        {
            // The flag is true only while base.OnDeselect runs, so code called from inside that
            // call can see that a deselect caused it.
            IsDeselecting = true;

            base.OnDeselect(eventData);

            IsDeselecting = false;
        }

        /// <summary>
        /// コンポーネントがリソースが無効にされたとき 
        /// </summary>
        protected override void OnDisable()
        {
            // Same bracketing as OnDeselect: true only while base.OnDisable runs.
            IsBeingDisabled = true;

            base.OnDisable();

            IsBeingDisabled = false;
        }
    }
}
