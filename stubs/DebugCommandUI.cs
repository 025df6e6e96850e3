// Stands in for PerformanceUtility.GameDebugTools.DebugCommandUI (the XNA GameDebugTools sample): a small in-game
// console. The backquote key (OemTilde) opens and closes it; typed text runs a registered command on Enter; command
// output and errors are echoed; Up/Down walk the history. It draws itself with the font the game hands it.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PerformanceUtility.GameDebugTools
{
    public class DebugCommandUI : DrawableGameComponent, IDebugCommandHost
    {
        private class CommandInfo
        {
            public string Command;
            public string Description;
            public DebugCommandExecute Callback;
        }

        private const int MaxLineCount = 20;
        private const int MaxCommandHistory = 32;
        private const string Prompt = "> ";

        // False while a script runs, so its lines stay out of the history.
        public static bool HistoryAddOn = true;

        public State state = State.Closed;

        public bool Focused { get { return state != State.Closed; } }

        private readonly Dictionary<string, CommandInfo> CommandTable = new Dictionary<string, CommandInfo>();
        private readonly List<string> Lines = new List<string>();
        private readonly List<string> CommandHistory = new List<string>();
        private int CommandHistoryIndex;
        private string CommandLine = "";

        private readonly SpriteFont Font;
        private readonly SpriteBatch Batch;
        private readonly Texture2D WhiteTexture;
        private KeyboardState PrevKeyState;

        public DebugCommandUI(Game in_Game, SpriteFont in_Font)
            : base(in_Game)
        {
            Font = in_Font;
            Batch = new SpriteBatch(in_Game.GraphicsDevice);
            WhiteTexture = new Texture2D(in_Game.GraphicsDevice, 1, 1);
            WhiteTexture.SetData(new[] { Color.White });
            DrawOrder = 1000;
            UpdateOrder = -1000;

            in_Game.Window.TextInput += OnTextInput;
            PrevKeyState = Keyboard.GetState();

            RegisterCommand("help", "Lists the commands", (host, command, args) =>
            {
                foreach (CommandInfo info in CommandTable.Values)
                    Echo(info.Command + " - " + info.Description);
            });
            RegisterCommand("cls", "Clears the console", (host, command, args) => Lines.Clear());
            RegisterCommand("echo", "Writes the text", (host, command, args) => Echo(string.Join(" ", args)));
        }

        public void RegisterCommand(string in_Command, string in_Description, DebugCommandExecute in_Callback)
        {
            string key = in_Command.ToLowerInvariant();
            if (CommandTable.ContainsKey(key))
                throw new InvalidOperationException(string.Format("Command \"{0}\" is already registered.", in_Command));

            CommandTable.Add(key, new CommandInfo { Command = in_Command, Description = in_Description, Callback = in_Callback });
        }

        public void ExecuteCommand(string in_Command)
        {
            ExecuteCommand(in_Command, true);
        }

        // in_EchoCommand: write the command line itself to the output before running it.
        public void ExecuteCommand(string in_Command, bool in_EchoCommand)
        {
            if (in_Command == null)
                return;

            // Words split on spaces; "quoted text" stays one argument.
            List<string> parts = new List<string>();
            foreach (Match word in Regex.Matches(in_Command, "\"([^\"]*)\"|(\\S+)"))
                parts.Add(word.Groups[1].Success ? word.Groups[1].Value : word.Groups[2].Value);
            if (parts.Count == 0)
                return;

            if (in_EchoCommand)
                Echo(Prompt + in_Command);

            if (HistoryAddOn)
            {
                CommandHistory.Add(in_Command);
                while (CommandHistory.Count > MaxCommandHistory)
                    CommandHistory.RemoveAt(0);
                CommandHistoryIndex = CommandHistory.Count;
            }

            CommandInfo info;
            if (!CommandTable.TryGetValue(parts[0].ToLowerInvariant(), out info))
            {
                Echo("Error: unknown command \"" + parts[0] + "\" (type help)");
                return;
            }

            List<string> args = parts.GetRange(1, parts.Count - 1);

            try
            {
                info.Callback(this, parts[0], args);
            }
            catch (Exception ex)
            {
                Echo("Error: " + info.Command + ": " + ex.Message);
            }
        }

        public void Echo(string in_Text)
        {
            foreach (string line in (in_Text ?? "").Split('\n'))
                Lines.Add(line.TrimEnd('\r'));
            while (Lines.Count > MaxLineCount)
                Lines.RemoveAt(0);
            Console.WriteLine("[console] " + in_Text);
        }

        private void OnTextInput(object in_Sender, TextInputEventArgs in_Args)
        {
            char c = in_Args.Character;
            if (state == State.Closed || c == '`' || c == '~' || char.IsControl(c))
                return;
            if (Font != null && !Font.Characters.Contains(c))
                return;
            CommandLine += c;
        }

        private bool Pressed(KeyboardState in_State, Keys in_Key)
        {
            return in_State.IsKeyDown(in_Key) && PrevKeyState.IsKeyUp(in_Key);
        }

        public override void Update(GameTime in_GameTime)
        {
            KeyboardState keys = Keyboard.GetState();

            if (Pressed(keys, Keys.OemTilde))
            {
                state = (state == State.Closed) ? State.Full : State.Closed;
                CommandLine = "";
            }
            else if (state == State.Full)
            {
                if (Pressed(keys, Keys.Enter))
                {
                    string line = CommandLine;
                    CommandLine = "";
                    ExecuteCommand(line);
                }
                else if (Pressed(keys, Keys.Back) && CommandLine.Length > 0)
                {
                    CommandLine = CommandLine.Substring(0, CommandLine.Length - 1);
                }
                else if (Pressed(keys, Keys.Up) && CommandHistory.Count > 0)
                {
                    CommandHistoryIndex = Math.Max(0, CommandHistoryIndex - 1);
                    CommandLine = CommandHistory[CommandHistoryIndex];
                }
                else if (Pressed(keys, Keys.Down) && CommandHistory.Count > 0)
                {
                    CommandHistoryIndex = Math.Min(CommandHistory.Count, CommandHistoryIndex + 1);
                    CommandLine = CommandHistoryIndex < CommandHistory.Count ? CommandHistory[CommandHistoryIndex] : "";
                }
            }

            PrevKeyState = keys;
        }

        public override void Draw(GameTime in_GameTime)
        {
            if (state == State.Closed || Font == null)
                return;

            int lineHeight = Font.LineSpacing;
            int width = GraphicsDevice.Viewport.Width - 20;
            int height = (Lines.Count + 1) * lineHeight + 10;

            Batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            Batch.Draw(WhiteTexture, new Rectangle(10, 10, width, height), new Color(0, 0, 0, 200));

            Vector2 pos = new Vector2(15, 15);
            foreach (string line in Lines)
            {
                Batch.DrawString(Font, line, pos, line.StartsWith("Error") ? Color.Red : Color.White);
                pos.Y += lineHeight;
            }

            string cursor = (in_GameTime.TotalGameTime.TotalSeconds % 1.0) < 0.5 ? "_" : "";
            Batch.DrawString(Font, Prompt + CommandLine + cursor, pos, Color.Yellow);
            Batch.End();
        }
    }
}
