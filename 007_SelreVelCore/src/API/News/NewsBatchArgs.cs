/*
 * Carries one batch of story information to the batch event handler, or a failure marker. The list
 * passed in is copied; the parameterless form leaves Success false and StoryInformationSet null,
 * which ToString avoids touching.
 */
using System;
using System.Collections.Generic;

namespace SelreVel.Core.API.News {
  public class NewsBatchArgs {
    private bool success;
    private List<StoryInformation> storyInfos;

    internal NewsBatchArgs(List<StoryInformation> storyInfos) {
      this.storyInfos = new List<StoryInformation>(storyInfos);
      success = true;
    }

    internal NewsBatchArgs() {
    }

    public bool Success {
      get { return success; }
    }

    public List<StoryInformation> StoryInformationSet {
      get { return storyInfos; }
    }

    public override String ToString() {
      if (Success) {
        return "NewsBatchArgs count: " + storyInfos.Count;
      }
      return "NewsBatchArgs FAILURE";
    }
  }
}
