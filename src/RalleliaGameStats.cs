/*
 * Shows a performance readout on the UI Text of the same GameObject. Once every eleventh frame,
 * Update has UpdateStats average the latest GPU and CPU frame timings. It then rebuilds the text
 * with smoothed FPS, allocated and reserved memory, and Mono heap use. The StringBuilder is
 * cleared and reused on each refresh.
 */
using System.Text;
using UnityEngine;

public class RalleliaGameStats : UnityEngine.MonoBehaviour
{
    StringBuilder   m_str = new StringBuilder(4096);        // Class used for showing stats

    private int     m_frameCount = 0;
    private FrameTiming[] frameTimings = new FrameTiming[30];
    private const uint kNumFrameTimings = 10;
    private double  m_gpuFrameTime = 0.0;
    private double  m_cpuFrameTime = 0.0;

    UnityEngine.UI.Text m_screenText = null;

    void Start()
    {
        m_screenText = this.GetComponent<UnityEngine.UI.Text>();
    }

    void Update()
    {
        // Cada no so cuantos frames actualizamos el tema ese.
        m_frameCount++;

        // The counter runs from 1 to 10 and returns early each time, so stats refresh on the 11th
        // call and the counter restarts from 0: once every 11 frames.
        if (m_frameCount <= kNumFrameTimings)
            return;

        m_frameCount = 0;

        UpdateStats();

        // FPS.
        long totalAllocatedMemory = UnityEngine.Profiling.Profiler.GetTotalAllocatedMemoryLong();
        long totalReservedMemory = UnityEngine.Profiling.Profiler.GetTotalReservedMemoryLong();

        m_str.Clear();
        m_str.AppendFormat("\nFPS:{0:F2}\nGPU: {1:F3} CPU: {2:F3}", 1d / Time.smoothDeltaTime, m_gpuFrameTime, m_cpuFrameTime);
        
        // Integer division by 1048576 gives whole mebibytes, e.g. 5,500,000 bytes becomes 5, shown
        // as 5.0.
        m_str.AppendFormat("\nMem: {0:F1}/{1:F1} Mb", totalAllocatedMemory / 1048576, totalReservedMemory / 1048576);
        
        m_str.AppendFormat("\nMono: {0:F1}%", UnityEngine.Profiling.Profiler.GetMonoUsedSizeLong() * 100f / UnityEngine.Profiling.Profiler.GetMonoHeapSizeLong());

        m_screenText.text = m_str.ToString();
    }

    // Update FPS and frame times (CPU & GPU) stats.
    private void UpdateStats()
    {
        // Update latest Frame Timings.
        UnityEngine.FrameTimingManager.CaptureFrameTimings();
        // Returns how many of the 10 requested entries were filled; only those are summed below.
        uint numTimings = UnityEngine.FrameTimingManager.GetLatestTimings(kNumFrameTimings, frameTimings);

        m_gpuFrameTime = 0.0;
        m_cpuFrameTime = 0.0;
        for (int i=0 ; i<numTimings ; ++i)
        {
            m_gpuFrameTime += frameTimings[i].gpuFrameTime;
            m_cpuFrameTime += frameTimings[i].cpuFrameTime;
        }

        // Average.
        if (numTimings > 0)
        {
            m_gpuFrameTime /= numTimings;
            m_cpuFrameTime /= numTimings;
        }
    }    
}
