/*
 * Records one guard command of a given type, with its creation time, delay, text, first execution
 * start and whether it is done; times come from Time.fixedTime.
 */
using UnityEngine;

public class CommandedTask
{
    
    public GuardCommandTaskType m_type;
    public double m_taskDelay;
    public double m_taskCreated;
    public double m_taskExecuteStarted;
    public string m_text;
    public bool m_executed;
    
    public CommandedTask(GuardCommandTaskType type)
    {
        m_type = type;
        m_taskCreated = Time.fixedTime;
        m_taskDelay = 0;
        m_executed = false;
        m_taskExecuteStarted = 0;
    }


    public void SetTaskExecuteStarted()
    {
        // Zero means not started yet, so only the first call stores a time and later calls keep
        // it.
        if (m_taskExecuteStarted == 0)
        {
            m_taskExecuteStarted = Time.fixedTime;
        }
    }
    
    public void SetExecuted()
    {
        m_executed = true;
    }
    
    public bool IsExecuted()
    {
        return m_executed;
    }
}
