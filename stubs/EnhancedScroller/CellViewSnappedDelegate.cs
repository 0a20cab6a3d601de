// Stand-in for EnhancedScroller (echo17, EnhancedUI.EnhancedScroller): called when a snap has settled on a cell.
namespace EnhancedUI.EnhancedScroller
{
    public delegate void CellViewSnappedDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView);
}
