/*
 * Event arguments carrying the new Point of a position change; the public setter lets handlers
 * replace it.
 */
using System;
using System.Windows;

namespace SyreLio.Recorder.Model
{
    public class PositionChangedEventArgs : EventArgs
    {
        public Point NewPosition { get; set; }
        
        public PositionChangedEventArgs(Point newPosition)
        {
            NewPosition = newPosition;
        }
    }
}
