/*
 * Gives access to the HighlightedSelectionPopup held by an implementing type.
 */
using HipaaCustomControls.Objects;

namespace HipaaCustomControls
{
    public interface IErrorColorizingTransformer
    {
        HighlightedSelectionPopup SelectionPopup { get; }
    }
}
