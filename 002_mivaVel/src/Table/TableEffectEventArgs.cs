using System;
using System.Windows.Media.Animation;

namespace mivaVel.Table
{
    /**
     * <summary>
     * This is the TableEffectEventArgs class.
     * </summary>
     */
    public sealed class TableEffectEventArgs : EventArgs
    {
        private TableEffect m_effect;

        /**
         * <summary>
         * This is the constructor.
         * </summary>
         */
        public TableEffectEventArgs(TableEffect effect)
        {
            // Stored as passed, including null.
            m_effect = effect;
        }

        /**
         * <summary>
         * The TableEffect this event refers to.
         * </summary>
         */
        public TableEffect TableEffect
        {
            get { return m_effect; }
        }
    }
}
