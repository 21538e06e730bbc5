using System.Drawing;

namespace PandA.Plugins.Interface
{
    /// <summary>
    /// 実装したメソッドを上書きメソッドにより、一部の色をプラグイン側が指定を可能とする<see langword="interface" />です。
    /// </summary>
    public interface IColorGetter
    {
        /// <summary>
        /// 境界線の色を取得。
        /// </summary>
        /// <param name="level">透明度</param>
        Color? GetBorderColor(int level);

        /// <summary>
        /// 背景の色を取得。
        /// </summary>
        /// <param name="level">透明度。</param>
        Color? GetBackColor(int level);
    }
}
