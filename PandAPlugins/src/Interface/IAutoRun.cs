namespace PandA.Plugins.Interface
{
    /// <summary>
    /// プラグインがアプリケーションを改変し定時的に実行を行う場合に実装しなければならない<see langword="interface" />です。
    /// </summary>
    public interface IAutoRun
    {
        /// <summary>
        /// 実行する秒数を取得します。
        /// </summary>
        uint PeriodSeconds { get; }

        /// <summary>
        /// <see cref="PeriodSeconds"/>秒ごとに呼ばれるメソッドです。
        /// </summary>
        void Procedure();
    }
}
