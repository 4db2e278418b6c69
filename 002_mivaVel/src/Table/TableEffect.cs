using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace mivaVel.Table
{
    /// <summary>
    /// A Class representing an effect that can be applied to the table
    /// </summary>
    public sealed class TableEffect
    {
        #region Private Data Members

        /// <summary>
        /// The type of effect
        /// </summary>
        private TableEffectType m_type = TableEffectType.Instruction;

        /// <summary>
        /// The default font is Comic Sans :(
        /// </summary>
        private System.Windows.Media.FontFamily m_font = new System.Windows.Media.FontFamily("Comic Sans MS");

        /// <summary>
        /// The text we want to display to the student about their answer
        /// </summary>
        private string m_sText = "";

        /// <summary>
        /// The sound of our win or loss effect
        /// </summary>
        private MediaElement m_sound = null;

        /// <summary>
        /// The background of our effect
        /// </summary>
        private Brush m_background = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves every default in place: an Instruction effect with empty text, the Comic Sans MS
        /// font, and no sound or background.
        /// </summary>
        public TableEffect()
        {
        }

        /// <summary>
        /// The effect constructor
        /// </summary>
        /// <param name="type">The type of the effect</param>
        /// <param name="text">The text of the effect</param>
        /// <param name="sound">The sound of the effect</param>
        /// <param name="background">The background of the effect</param>
        public TableEffect(TableEffectType type, string text, MediaElement sound, Brush background)
        {
            // initialize variables
            m_type = type;
            // Text is stored as passed, so a null here replaces the empty-string default. The font
            // is not a parameter and keeps its default.
            m_sText = text;
            // A null sound or background means the effect has none.
            m_sound = sound;
            m_background = background;
        }

        #endregion

        #region Properties

        public TableEffectType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public System.Windows.Media.FontFamily Font
        {
            get { return m_font; }
            // No null check here, so the font can be set to null.
            set { m_font = value; }
        }

        public string Text
        {
            get { return m_sText; }
            set { m_sText = value; }
        }

        public MediaElement Sound
        {
            get { return m_sound; }
            set { m_sound = value; }
        }

        public Brush Background
        {
            get { return m_background; }
            set { m_background = value; }
        }

        #endregion
    }
}
