/*
 * Carries a mouse wheel delta, fixed at construction, to event handlers, along with a Handled flag
 * that starts false and that any handler may set.
 */
using System;

namespace HDViewSL
{
    public class MouseWheelEventArgs : EventArgs
    {
        private double delta;
        private bool handled = false;

        public MouseWheelEventArgs(double delta)
        {
            this.delta = delta;
        }

        public double Delta
        {
            get { return this.delta; }
        }

        public bool Handled
        {
            get { return this.handled; }
            set { this.handled = value; }
        }
    }
}
