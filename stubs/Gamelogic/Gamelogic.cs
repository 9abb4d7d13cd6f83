// Stand-in for the Gamelogic extensions library (not the real library): the state machine and
// the countdown clock the scripts use, written from their callers.
using System;
using System.Collections.Generic;

namespace Gamelogic
{
    /// <summary>States with enter, update and leave actions. CurrentState already reads the new
    /// state inside its enter action, and an enter action may set CurrentState again.</summary>
    public class StateMachine<TLabel>
    {
        class State
        {
            public Action OnStart, OnUpdate, OnStop;
        }

        readonly Dictionary<TLabel, State> states = new Dictionary<TLabel, State>();
        State current;
        TLabel currentLabel;

        public void AddState(TLabel label, Action onStart = null, Action onUpdate = null, Action onStop = null)
        {
            states[label] = new State { OnStart = onStart, OnUpdate = onUpdate, OnStop = onStop };
        }

        public TLabel CurrentState
        {
            get { return currentLabel; }
            set
            {
                if (current != null && current.OnStop != null)
                    current.OnStop();
                currentLabel = value;
                current = states[value];
                if (current.OnStart != null)
                    current.OnStart();
            }
        }

        public void Update()
        {
            if (current != null && current.OnUpdate != null)
                current.OnUpdate();
        }
    }

    public interface IClockListener
    {
        void OnSecondsChanged(int seconds);
        void OnTimeOut();
    }

    /// <summary>A countdown: Reset sets the time left, Update takes DeltaTime off it while not
    /// paused, telling the listeners of each new whole second and, once, of the time-out.</summary>
    public class Clock
    {
        readonly List<IClockListener> listeners = new List<IClockListener>();

        public float Time { get; private set; }
        public int TimeInSeconds { get { return (int)Math.Ceiling(Time); } }
        public bool IsPaused { get; private set; }
        public bool IsDone { get; private set; }

        public void AddClockListener(IClockListener listener)
        {
            listeners.Add(listener);
        }

        public void Reset(float startTime)
        {
            Time = startTime;
            IsDone = false;
        }

        public void Pause()
        {
            IsPaused = true;
        }

        public void Unpause()
        {
            IsPaused = false;
        }

        public void Update()
        {
            if (IsPaused || IsDone)
                return;
            int seconds = TimeInSeconds;
            Time = Math.Max(0f, Time - DeltaTime());
            if (TimeInSeconds != seconds)
                foreach (var listener in listeners.ToArray())
                    listener.OnSecondsChanged(TimeInSeconds);
            if (Time <= 0f)
            {
                IsDone = true;
                foreach (var listener in listeners.ToArray())
                    listener.OnTimeOut();
            }
        }

        protected virtual float DeltaTime()
        {
            return UnityEngine.Time.deltaTime;
        }
    }
}
