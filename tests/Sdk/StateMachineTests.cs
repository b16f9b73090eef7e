/*
 * Builds a StateMachine, whose constructor prints each state change and each refusal to standard
 * error. The test checks the printed sequence and, by reflection on the private _curState field,
 * that the machine ends in ReadState.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

public class StateMachineTests
{
    [Fact]
    public void ConstructorRunsItsSequenceThroughTheFourStatesAndEndsReading()
    {
        var log = new StringWriter();
        var stderr = Console.Error;
        Console.SetError(log);
        StateMachine machine;
        try { machine = new StateMachine(); }
        finally { Console.SetError(stderr); }

        Assert.Equal(new[] { "Sleeping", "Can not eat while sleeping", "Can not read while sleeping", "Awake now", "Eating",
            "Sleeping", "Awake now", "Reading", "Reading" }, log.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
        var current = typeof(StateMachine).GetField("_curState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(machine);
        Assert.IsType<ReadState>(current);
    }
}
