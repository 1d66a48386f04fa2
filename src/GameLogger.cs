/*
 * Keeps log entries in memory and can also echo each one to the Unity console and to a text file.
 * Error, Event, Game and System each check the enabled flag and hand a type tag to AddLog, which
 * stamps the local time, prints the entry where configured, then stores it. Init must run first,
 * and it also hooks Unity's log stream so that engine errors and exceptions become Error entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class GameLogger : ILogger
{
    public struct LogObject
    {
        public LogTypes LogType { get; }
        public DateTime LogTime { get; }
        public object LogContent { get; }

        public LogObject(LogTypes pType, DateTime pLogTime, object pLogContent)
        {
            LogType = pType;
            LogTime = pLogTime; 
            LogContent = pLogContent;
        }

        public string GetLogString()
        {
            // Gives "[time][type] : content", with the time in the current culture's default
            // format; a null content prints as empty text.
            return string.Format("[{0}][{1}] : {2}", LogTime, LogType, LogContent);
        }
    }

    List<LogObject> m_logList;
    /// <summary>
    /// Until Init runs, every log call is dropped, because m_logList is still null then.
    /// </summary>
    bool m_isLogEnabled = false;
    bool m_printToUnityConsole;
    bool m_printToFile;

    public GameLogger(bool pPrintToUnityConsole, bool pPrintToFile)
    {
        m_printToUnityConsole = pPrintToUnityConsole;
        m_printToFile = pPrintToFile;
    }

    public void Init()
    {
        m_isLogEnabled = true;
        m_logList = new List<LogObject>();
        // The handler is never removed, so calling Init twice logs each error twice.
        Application.logMessageReceived += (condition, trace, type) => 
        {
            // AddLog's own Debug.Log calls arrive here as LogType.Log, so echoing to the console
            // does not loop back into Error.
            if (type == LogType.Error || type == LogType.Exception)
            {
                // Flushing all Errors to log
                Error(condition + '\n' + trace);
            }
        };
        System("Logger Initiated.");
        // The Resolution value is stored as the entry content and is turned into text only when it
        // is formatted.
        System(Screen.currentResolution);
    }

    public void Error(object pLogObject)
    {
        if (!m_isLogEnabled)
        {
            return;
        }
        AddLog(LogTypes.Error, pLogObject);
    }

    public void Event(object pLogObject)
    {
        if (!m_isLogEnabled)
        {
            return;
        }
        AddLog(LogTypes.Event, pLogObject);
    }

    public void Game(object pLogObject)
    {
        if (!m_isLogEnabled)
        {
            return;
        }
        AddLog(LogTypes.Game, pLogObject);
    }

    public void System(object pLogObject)
    {
        if (!m_isLogEnabled)
        {
            return;
        }
        AddLog(LogTypes.System, pLogObject);
    }

    void AddLog(LogTypes pType, object pLogObject)
    {
        var log = new LogObject(pType, DateTime.Now, pLogObject);
        if (m_printToUnityConsole)
        {
            Debug.Log("[LOGGER] : " + log.GetLogString());
        }
        if (m_printToFile)
        {
            WriteToFile(log.GetLogString());
        }
        // The list only grows; nothing here trims it.
        m_logList.Add(log);
    }

    void WriteToFile(string pString)
    {
        // The file is opened and appended to for each entry, and it keeps growing across runs
        // because nothing truncates it.
        File.AppendAllText(Path.Combine(Application.persistentDataPath, "GameLog.txt"), pString + "\n");
    }

    string GetFullLogString()
    {
        var builder = new StringBuilder();
        foreach (var log in m_logList)
        {
            // No separator is added, so entries run together on one line.
            builder.Append(log.GetLogString());
        }
        return builder.ToString();
    }
}
