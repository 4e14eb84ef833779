/*
 * Holds a model tag and a distance index, which is -1 when the caller gives none.
 */
using Rendania.Model;

namespace Rendania.Services {

public class RelicsHighlightRequest {
    public ModelTag    tag;
    public int         distanceIndex;

    public RelicsHighlightRequest(ModelTag tag, int distanceIndex = -1) {
        this.tag = tag;
        this.distanceIndex = distanceIndex;
    }
}

}
