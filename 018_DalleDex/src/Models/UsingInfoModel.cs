/*
 * Plain integer counters and flags for usage: time, validity, use count, two state flags, group
 * and total maxima, drag-in and drag-out totals with their times, and history use and delete
 * times.
 */
namespace TransferStation.Models
{
    public class UsingInfoModel
    {
        public int UsageTime { get; set; }

        public int IsValidUsage { get; set; }

        public int BeenUsedNum { get; set; }

        public int HasUsedWindState { get; set; }

        public int HasUsedFlowState { get; set; }

        public int MaxGroupNum { get; set; }

        public int MaxTotalNum { get; set; }

        public int TotalDragInNum { get; set; }

        public int DragInTimes { get; set; }

        public int TotalDragOutNum { get; set; }

        public int DragOutTimes { get; set; }

        public int UseHistoryTimes { get; set; }

        public int DeleteHistoryTimes { get; set; }
    }
}
