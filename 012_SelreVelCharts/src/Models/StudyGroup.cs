/*
 * Groups the studies computed against one chart expression within a panel, and forwards the
 * expression's scale and price change events to the panel's handlers for as long as the group
 * lives. Each calculation gets a study cache, either a dynamic wrapper over the expression's cache
 * or a cache merged for a given current bar. It marks the group's first study on that cache, runs
 * every study or one chosen study against it, then releases it. BarsBack and BarsForward report
 * how many bars the studies reach before and after the data. After Dispose, every Calculate
 * overload returns without doing anything.
 */
using System;
using System.Windows;

using SelreVel.Core.API.Instruments;
using SelreVel.Charts.DataModels;
using SelreVel.Charts.ViewModels;
using SelreVel.Studies;

namespace SelreVel.Charts.Models
{
  public class StudyGroup : DisplayItem, IDisposable
  {
    ChartPanelViewModel panel;
    ChartExpression expression;
    StudyCollection studies;
    double percentBase;
    bool isMaster;
    /// <summary>
    /// Stored so Dispose can detach the same delegates the constructor attached to the expression.
    /// </summary>
    EventHandler scaleChanged;
    EventHandler priceChanged;

    public StudyGroup(ChartPanelViewModel panel, ChartExpression expr, bool isMaster)
      : this(panel, expr)
    {
      this.isMaster = isMaster;
    }

    /// <summary>
    /// Subscribes the panel's scale and price handlers to the expression; they stay attached until
    /// Dispose.
    /// </summary>
    public StudyGroup(ChartPanelViewModel panel, ChartExpression expr)
    {
      this.panel = panel;
      this.expression = expr;
      this.studies = new StudyCollection();
      this.scaleChanged = new EventHandler(panel.OnScaleChanged);
      this.priceChanged = new EventHandler(panel.OnPriceChanged);

      expression.ScaleChanged += scaleChanged;
      expression.PriceChanged += priceChanged;
    }

    public ChartPanelViewModel Panel
    {
      get { return panel; }
    }

    public ChartExpression Expression
    {
      get { return expression; }
    }

    public StudyCollection Studies
    {
      get { return studies; }
    }

    public double PercentBase
    {
      get { return percentBase; }
      set { percentBase = value; }
    }

    /// <summary>
    /// Null when the group holds no studies.
    /// </summary>
    public Study FirstStudy
    {
      get
      {
        if (studies.Count > 0)
          return studies[0];
        return null;
      }
    }

    /// <summary>
    /// Largest Delay plus Shift over all studies, or 0 when empty; e.g. (Delay 20, Shift 3) and
    /// (Delay 5, Shift -2) give 23 and 3, so 23.
    /// </summary>
    public int BarsBack
    {
      get
      {
        int nBars = 0;
        foreach (Study study in studies)
        {
          int ndelay = study.Delay + study.Shift;
          if (ndelay > nBars)
            nBars = ndelay;
        }

        return nBars;
      }
    }

    /// <summary>
    /// Largest Ahead plus the size of any negative Shift, or 0 when empty; e.g. (Ahead 2, Shift -3)
    /// gives 5 and (Ahead 4, Shift 1) gives 4, so 5.
    /// </summary>
    public int BarsForward
    {
      get
      {
        int nBars = 0;
        foreach (Study study in studies)
        {
          int nforward = study.Ahead;

          if (study.Shift < 0)
            nforward -= study.Shift;

          if (nforward > nBars)
            nBars = nforward;
        }

        return nBars;

      }
    }

    public override SelreVel.Windows.Media.ThemeColor DisplayColor
    {
      // Pushes the colour to every study first, then stores it on the group itself.
      set
      {
        studies.DisplayColor = value;
        base.DisplayColor = value;
      }
    }

    public override bool UseDisplayColor
    {
      set
      {
        studies.UseDisplayColor = value;
        base.UseDisplayColor = value;
      }
    }

    /// <summary>
    /// Handlers are detached only while the expression is still set; a second call finds the fields
    /// null and does nothing.
    /// </summary>
    public void Dispose()
    {
      if (expression != null)
      {
        if (scaleChanged != null)
        {
          expression.ScaleChanged -= scaleChanged;
          scaleChanged = null;
        }

        if (priceChanged != null)
        {
          expression.PriceChanged -= priceChanged;
          priceChanged = null;
        }

        expression = null;
        panel = null;
      }

      if (studies != null)
      {
        studies.Clear();
        studies = null;
      }
    }

    /// calculate all study plots in this studygroup
    public void Calculate()
    {
      if (expression != null &&
        expression.IsValid)
      {
        // A fresh dynamic cache over the expression's cache, released once all studies have run.
        StudyCache cache = new StudyCacheDynamic(expression.StudyCache);
        Calculate(cache);        
        cache.Release();
      }
    }

    /// calculate all study plots in this studygroup
    public void Calculate(StudyCache cache)
    {
      if (cache != null && studies != null && this.studies.Count > 0)
      {
        // Every study runs against this one cache with the first study set on it; the caller keeps
        // ownership and must release it.
        cache.FirstStudy = studies[0];
        foreach (Study study in studies)
        {
          using (StudyDispose sd = new StudyDispose())
          {
            study.Calculate(cache);
          }
        }
      }
    }

    /// calculate a single plot in this studygroup
    public void Calculate(Study study)
    {
      // The Contains check also guarantees that studies[0] exists for FirstStudy.
      if (expression != null && expression.IsValid && studies.Contains(study))
      {
        StudyCache cache = new StudyCacheDynamic(expression.StudyCache);
        cache.FirstStudy = studies[0];
        using (StudyDispose sd = new StudyDispose())
        {
          study.Calculate(cache);
        }
        cache.Release();
      }
    }

    /// calculate a single plot in this studygroup
    /// index is the index of this study (plot) to recalculate
    public void Calculate(int index)
    {
      // The index must lie in 0..Count-1; any other value is ignored.
      if (expression != null && expression.IsValid && index >= 0 && index < studies.Count)
      {
          StudyCache cache = new StudyCacheDynamic(expression.StudyCache);
          cache.FirstStudy = studies[0];
          studies[index].Calculate(cache);
          cache.Release();
      }
    }

    public void CalculateTSE(int layerCurbar)
    {
      if (expression != null && expression.IsValid)
      {
        StudyCache cache = expression.MergeStudyCache(layerCurbar);
        // The merged cache is built for the given current bar; null means there is nothing to
        // compute, so the call returns.
        if (cache == null)
          return;
        this.Calculate(cache);
        cache.Release();
      }
    }

    /// calculate a single plot in this studygroup
    public void CalculateTSE(Study study, int layerCurbar)
    {
      if (expression != null && expression.IsValid && studies.Contains(study))
      {
        StudyCache cache = expression.MergeStudyCache(layerCurbar);
        if (cache == null)
          return;
        cache.FirstStudy = studies[0];
        using (StudyDispose sd = new StudyDispose())
        {
          study.Calculate(cache);
        }
        cache.Release();
      }
    }

    /// calculate a single plot in this studygroup
    /// index is the index of this study (plot) to recalculate
    public void CalculateTSE(int index, int layerCurbar)
    {
      if (expression != null && expression.IsValid && index >= 0 && index < studies.Count)
      {
        StudyCache cache = expression.MergeStudyCache(layerCurbar);
        if (cache == null)
          return;
        cache.FirstStudy = studies[0];
        studies[index].Calculate(cache);
        cache.Release();
      }
    }
  }
}
