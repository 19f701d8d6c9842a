/*
 * Contract for a card that requests news, registers start and completion handlers, and reports a
 * vertical span.
 */
using System;

namespace NS_CardTools
{
    public interface INewsCard
    {
        void RequestNews();
        void RegisterRequestNewsHandler(EventHandler RequestNewsHandler, EventHandler<RequestResultArgs> RequestNewsCompletedHandler);
        void ReportNewsFlash(double y_top, double y_bottom);
        void onScrollViewMouseWheelEnd();
    }
}
