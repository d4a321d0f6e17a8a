/*
 * A draggable WPF Thumb that can take part in connections. It holds a list of MultiControlGrid
 * sub-controls and raises an Editing event that subclasses fire through FireEditingEvent.
 * Connecting is enabled by default.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using RendaNia.UIComponents;
using App;

namespace RendaNia.Diagramming
{
    public class BasicShape : Thumb, IConnectable
    {
        public delegate void EditingEventHandler(object sender, bool editing);
        private List<MultiControlGrid> m_subControls;

        public BasicShape()
        {
            m_subControls = new List<MultiControlGrid>();
            CanConnect = true;
        }

        /// <summary>
        /// The sender argument is not forwarded; handlers always receive this shape.
        /// </summary>
        protected void FireEditingEvent(object sender, bool editing)
        {
            if (Editing != null)
            {
                Editing(this, editing);
            }
        }

        public List<MultiControlGrid> SubControls 
        { 
            get { return m_subControls; }
        }

        /// <summary>
        /// Takes effect only when the shape sits in a Canvas, because it sets Canvas attached
        /// properties.
        /// </summary>
        public void SetPosition(Point value)
        {
            Canvas.SetLeft(this, value.X);
            Canvas.SetTop(this, value.Y);
        }

        public bool CanConnect
        {
            get;
            set;
        }

        public event EditingEventHandler Editing;
    }
}
