/*
 * Six toolbar positions numbered 1 to 6, ordered top to bottom, left then right.
 */
using UnityEngine;

namespace sdk
{
    public enum CustomerToolbarPlace
    {
        /// <summary>
        /// Starting at 1 leaves the default value 0 unnamed.
        /// </summary>
        QUICK_SDK_TOOLBAR_TOP_LEFT = 1, /**< 显示到左上角 */
        QUICK_SDK_TOOLBAR_TOP_RIGHT = 2, /**< 显示到右上角 */
        QUICK_SDK_TOOLBAR_MID_LEFT = 3, /**< 显示到中间靠左 */
        QUICK_SDK_TOOLBAR_MID_RIGHT = 4, /**< 显示到中间靠右 */
        QUICK_SDK_TOOLBAR_BOT_LEFT = 5, /**< 显示到左下角 */
        QUICK_SDK_TOOLBAR_BOT_RIGHT = 6 /**< 显示到右下角 */
    };
}
