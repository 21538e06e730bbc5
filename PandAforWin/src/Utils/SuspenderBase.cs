/*
 * Base for objects that run Terminate when disposed, at most once after it completes. _disposed is
 * set only after Terminate returns, so if Terminate throws, a later Dispose calls it again.
 */
#nullable enable

using System;

namespace PandA.Utils
{
  /// <summary>
  /// 破棄時に <see cref="Terminate"/> メソッドを一度だけ実行する基底クラスです。
  /// </summary>
  internal abstract class SuspenderBase : IDisposable {

    private bool _disposed;

    protected abstract void Terminate();


    /// <summary>
    /// このオブジェクトによって使用されているリソースを解放します。 
    /// </summary>
    public void Dispose() => Dispose( true );

    /// <summary>
    /// このオブジェクトのリソースをDispose()から安全に解放します。
    /// </summary>
    /// <param name="disposing">
    /// Disposeメソッドから呼び出された場合はtrue。
    /// </param>
    private void Dispose( bool disposing ) {

      if( _disposed ) return;
      if( !disposing ) return;

      Terminate();

      _disposed = true;
    }
  } // class SuspenderBase
}
