/*
 * Contract for setting and reading back a System.Windows Point position, plus an active flag.
 */
namespace App {
    using System.Windows;
    public interface IPointerTracker
    {
        void MoveTo(Point position);
        Point GetPosition();
        bool IsActive { get; }
    }
}
