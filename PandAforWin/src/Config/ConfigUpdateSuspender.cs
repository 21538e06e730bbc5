/*
 * While an instance is alive, ConfigManager.AutomaticallyUpdate is off. Terminate puts back the
 * value it had before the instance was created.
 */
using PandA.Utils;

namespace PandA.Config
{
    /// <summary>
    /// Provides a configuration file suspender mechanism.
    /// </summary>
    internal sealed class ConfigUpdateSuspender : SuspenderBase
    {
        private readonly bool _initState;

        internal ConfigUpdateSuspender()
        {
            // Saving the prior value means nested suspenders restore correctly when they end in
            // reverse order: the inner one restores false, and the outer one restores the
            // original.
            _initState = ConfigManager.AutomaticallyUpdate;
            ConfigManager.AutomaticallyUpdate = false;
        }

        protected override void Terminate()
        {
            ConfigManager.AutomaticallyUpdate = _initState;
        }
    }
}
