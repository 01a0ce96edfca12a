/*
 * Records named timings in two parallel lists: seconds in times and labels in eventNames. A Total
 * stopwatch spans the whole measurement, and a Partial stopwatch is restarted at each event, so
 * each event stores the time since the previous event or since StartMeasuring. StopAll appends the
 * total and marks the record final. Entries with zero time act as titles or separators and print
 * as bare text. Records can be nested through SubPerf or concatenated with Marge. SolverStatistics
 * accumulates milliseconds and call counts per solver operation with one stopwatch that is
 * restarted after each record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using tOposCore.Solver;
using System.Diagnostics;
using tOposCore.Model;

namespace tOposCore.Utilities
{
    public class Performance
    {
      /// <summary>
      /// Index-aligned with eventNames; every add path appends to both lists, so PrintEvent can use
      /// one index for both.
      /// </summary>
      List<double> times;
      public List<double> Times
      {
          get { return times; }
      }

      List<string> eventNames;
      public List<string> EventNames
      {
        get { return eventNames; }
      }

      public MemoryManager Memory { get; set; }

      public List<SolverStatistics> SolverStat { get; set; }
      public List<Performance> SubPerf { get; set; }

      /// <summary>
      /// True only when SubPerf exists and holds at least one record.
      /// </summary>
      public bool IsSubPerfUsed
      {
        get
        {
          if ( SubPerf!=null )
          {
            if ( SubPerf.Count > 0 )
              return true;
            else return false;
          }
          else return false;
        }
      }

      Stopwatch
        Total,
        Partial;

      /// <summary>
      /// When set, index 0 holds the title with a time of 0.
      /// </summary>
      bool isTitle = false;

      /// <summary>
      /// Set by either StopAll overload; the last entry is then the total time.
      /// </summary>
      bool isFinal = false;
      
      public string PrintTitle
      {
        get
        {
          if ( isTitle )
            return eventNames[0];
          else return null;
        }
      }

      /// <summary>
      /// Returns null until StopAll has run.
      /// </summary>
      public string PrintTotalTime
      {
        get
        {
          if ( isFinal )
            return PrintEvent(eventNames.Count-1);
          else return null;
        }
      }

      /// <summary>
      /// SubPerf stays null here until AddSubPerf creates it.
      /// </summary>
      public Performance()
      {
        times = new List<double>();
        eventNames = new List<string>();
        Total = new Stopwatch();
        Partial = new Stopwatch();

        SolverStat = new List<SolverStatistics>();
      }

      // title
      public Performance(string title)
      {
        times = new List<double>();
        eventNames = new List<string>();
        // The title takes index 0 with a time of 0, so it prints without a time.
        eventNames.Add(title);
        isTitle = true;

        times.Add(0);
        Total = new Stopwatch();
        Partial = new Stopwatch();

        SolverStat = new List<SolverStatistics>();
      }

      /// <summary>
      /// Restart zeroes both stopwatches. If events are added before this runs, the stopwatches are
      /// not running and each event records 0, which then prints as a bare name.
      /// </summary>
      public void StartMeasuring()
      {
        Total.Restart();
        Partial.Restart();
      }

      public void PausePartial()
      {
        Partial.Stop();
      }

      public void PauseAll()
      {
        Partial.Stop();
        Total.Stop();
      }

      public void ResumePartial()
      {
        if ( !Partial.IsRunning )
          Partial.Start();
      }

      public void ResumeAll()
      {
        if ( !Partial.IsRunning )
          Partial.Start();
        if ( !Total.IsRunning )
          Total.Start();
      }

      public void RestartPartial()
      {
        Partial.Restart();
      }

      public void RestartAll()
      {
        Partial.Restart();
        Total.Restart();
      }

      // around total
      public void StopAll(string text)
      {
        // Both stopwatches are stopped before reading, so the last partial time and the total are
        // taken at the same moment.
        Total.Stop();
        Partial.Stop();
        
        eventNames.Add(text);
        times.Add(Partial.Elapsed.TotalSeconds);

        eventNames.Add("Total Time Elapsed");
        times.Add(Total.Elapsed.TotalSeconds);

        isFinal = true;
      }

      public void StopAll()
      {
        Total.Stop();
        Partial.Stop();
        eventNames.Add("Total Time Elapsed");
        times.Add(Total.Elapsed.TotalSeconds);

        isFinal = true;
      }

      // around Partial
      public void AddEvent(string text)
      {
        // Example: 1.5 s after StartMeasuring, AddEvent("Assemble") stores 1.5; 0.2 s later,
        // AddEvent("Solve") stores 0.2. Total keeps running throughout.
        eventNames.Add(text);
        times.Add(Partial.Elapsed.TotalSeconds);
        Partial.Restart();
      }

      // around Partial
      public void AddSolverEvent(string text, int iter)
      {
        // Produces, for example, "CG Iter:12", and restarts Partial like AddEvent.
        eventNames.Add(text + " Iter:" + iter);
        times.Add(Partial.Elapsed.TotalSeconds);
        Partial.Restart();
      }

      /// <summary>
      /// Leaves both stopwatches untouched; the zero time makes the entry print as plain text.
      /// </summary>
      public void AddSeparator(string text)
      {
        eventNames.Add(text);
        times.Add(0);
      }

      /// <summary>
      /// Without a title, this inserts the name at index 0 with a zero time, so names and times
      /// stay aligned.
      /// </summary>
      public void SetTitle(string newTitle)
      {
        if ( isTitle )
          eventNames[0] = newTitle;
        else
        {
          eventNames.Insert(0, newTitle);
          times.Insert(0, 0);
          isTitle = true;
        }
      }

      public List<string> PrintAll()
      {
        List<string> data = new List<string>(eventNames.Count);

        for ( int i = 0 ; i < eventNames.Count ; ++i )
        {
          data.Add(PrintEvent(i));
        }

        return data;
      }

      /// <summary>
      /// Example: a time of 0.0123 prints "0.012300 s - Solve". Any entry whose time is exactly 0,
      /// including a measured one, prints only its name.
      /// </summary>
      public string PrintEvent(int id)
      {
        if ( times[id] != 0 )
          return string.Format("{0:0.000000} s - {1}", times[id], eventNames[id]);
        else
          return eventNames[id];
      }

      /// <summary>
      /// Appends the other record's entries, including its title and total, after this one's own.
      /// isTitle and isFinal stay as they were, so PrintTotalTime then prints the other record's
      /// last entry.
      /// </summary>
      public void Marge(Performance perf)
      {
        times.AddRange(perf.times);
        eventNames.AddRange(perf.eventNames);
      }

      public void AddSubPerf(Performance perf)
      {
        if ( SubPerf == null )
        {
          SubPerf = new List<Performance>();
        }

        SubPerf.Add(perf);
      }

      public override string ToString()
      {
        return "tOpos Performance";
      }
      
    }

    // Measure solver statistic
    public class SolverStatistics
    {
      /// <summary>
      /// One stopwatch serves all operations. Each Add* call reads the time since the previous Add*
      /// or Start and restarts the timer, which keeps it running, so the caller stops and starts it
      /// around untimed code.
      /// </summary>
      Stopwatch timer;

      double
        assemblerTotalTime,
        matVecTotalTime,
        axpyTotalTime,
        dotTotalTime,
        scaleTotalTime;

      int
        matVecIter,
        axpyIter,
        dotIter,
        scaleIter;

      public List<double> RdotHistory;

      public SolverStatistics()
      {
        timer = new Stopwatch();

        assemblerTotalTime = 0;
        matVecTotalTime = 0;
        axpyTotalTime = 0;
        dotTotalTime = 0;
        scaleTotalTime = 0;

        matVecIter = 0;
        axpyIter = 0;
        dotIter = 0;
        scaleIter = 0;
        RdotHistory = new List<double>();
      }

      public double GetTotalAssemblerTime 
      {
          get { return assemblerTotalTime; }
      }

      /// <summary>
      /// Accumulated milliseconds divided by the number of recorded calls.
      /// </summary>
      public double GetAvarageMatVecTime
      {
        get { return (matVecTotalTime/matVecIter); }
      }
      
      public double GetTotalMatVecTime
      {
        get { return matVecTotalTime; }
      }
      
      public double GetTotalAxpyTime
      {
          get { return axpyTotalTime; }
      }

      public double GetAvarageAxpyTime
      {
        get { return (axpyTotalTime/axpyIter); }
      }

      public double GetAvarageDotTime
      {
        get { return (dotTotalTime/dotIter); }
      }

      public double GetTotalDotTime
      {
          get { return dotTotalTime; }
      }

      public double GetAvarageScaleTime
      {
        get { return (scaleTotalTime/scaleIter); }
      }
      
      public double GetTotalScaleTime
      {
          get { return scaleTotalTime; }
      }
      
      public void Start()
      {
        timer.Start();
      }

      public void Stop()
      {
        timer.Stop();
      }

      public void Reset()
      {
        timer.Reset();
      }
      
      /// <summary>
      /// Adds time without counting calls, so PrintResult reports a single operation for the
      /// assembler.
      /// </summary>
      public void AddAssembler()
      {
        assemblerTotalTime += timer.Elapsed.TotalMilliseconds;
        timer.Restart();
      }

      public void AddAxpy()
      {
        axpyTotalTime += timer.Elapsed.TotalMilliseconds;
        axpyIter++;
        timer.Restart();
      }

      public void AddScale()
      {
        scaleTotalTime += timer.Elapsed.TotalMilliseconds;
        scaleIter++;
        timer.Restart();
      }

      public void AddDot()
      {
        dotTotalTime += timer.Elapsed.TotalMilliseconds;
        dotIter++;
        timer.Restart();
      }

      public void AddMatVec()
      {
        matVecTotalTime += timer.Elapsed.TotalMilliseconds;
        matVecIter++;
        timer.Restart();
      }

      /// <summary>
      /// Each row is semicolon-separated: milliseconds, operation count, label. The assembler row
      /// shows the total time, and the other rows show averages per call.
      /// </summary>
      public List<string> PrintResult()
      {
        return new List<string>()
          {
            string.Format("{0:0.000000} ms;{1} op.; Assembler/Updater", assemblerTotalTime, 1),
            string.Format("{0:0.000000} ms;{1} op.; MV product", GetAvarageMatVecTime, matVecIter),
            string.Format("{0:0.000000} ms;{1} op.; Axpy", GetAvarageAxpyTime, axpyIter),
            string.Format("{0:0.000000} ms;{1} op.; Dot", GetAvarageDotTime, dotIter),
            string.Format("{0:0.000000} ms;{1} op.; Scale", GetAvarageScaleTime, scaleIter),            
          };
      }
    }
}
