/*
 * Strips inline markup tags such as <b>, <i>, <u> and <color ...> from a string and returns the
 * remaining text. A lazily built singleton groups the known tag names by their first letter.
 * ProcessClosureAndCommands walks the text and copies plain characters into one shared
 * StringBuilder. It hands each '<' to ProcessCommands, which matches a name, collects any property
 * text up to '>' and reports where scanning should resume. Instance must be read before
 * ProcessText, or the group table does not exist yet.
 */
using Assets.Scripts.com.dravazo.framewok.gui_components.commands.data;
using System.Collections.Generic;
using System.Text;
namespace Assets.Scripts.com.dravazo.framewok.gui_components.commands
{
    public class NTextCommandReader
    {
        private static NTextCommandReader M_TextCommandReader = null;
        /// <summary>
        /// Keys are one-letter strings, so "color" is stored under "c"; looking up the character
        /// after '&lt;' picks the candidate names to compare.
        /// </summary>
        private static Dictionary<string, dtGroupCommands> M_CommandGroups;
        /// <summary>
        /// One builder is shared by every call; it is emptied at the start of each pass and read
        /// with ToString at the end.
        /// </summary>
        private static StringBuilder M_StringBuilder = new StringBuilder();
        public static NTextCommandReader Instance
        {
            get
            {
                // The table is created only on this first read; with the four names below it holds
                // the keys "b", "i", "u" and "c".
                if (M_TextCommandReader == null)
                {
                    M_TextCommandReader = new NTextCommandReader();
                    M_CommandGroups = new Dictionary<string, dtGroupCommands>();

                    SetSingleCommandDictionary("b");
                    SetSingleCommandDictionary("i");
                    SetSingleCommandDictionary("u");
                    SetSingleCommandDictionary("color");
                }

                return M_TextCommandReader;
            }
        }

        private static void SetSingleCommandDictionary(string command)
        {
            // Only the first character is used as the key, so names sharing a letter land in one
            // group and are told apart in ProcessCommands by comparing the full name.
            char first = command[0];
            string key = first.ToString();
            if (!M_CommandGroups.ContainsKey(key))
            {
                M_CommandGroups[key] = new dtGroupCommands();
            }
            M_CommandGroups[key].SetSingleCommand(command);
        }

        //text can be : <colore color="blue"> test </color>
        public void ProcessText(string text, out string text_content)
        {
            text_content = string.Empty;
            ProcessClosureAndCommands(text, text.Length, out text_content);
        }


        private void ProcessClosureAndCommands(string text, int length, out string processedText)
        {
            // Clearing the shared builder keeps text from the previous call out of this result.
            M_StringBuilder.Remove(0, M_StringBuilder.Length);

            NEnumClosureCommands closureCommand = NEnumClosureCommands.None;


            for (int i = 0; i < length; i++)
            {
                int currentChar = text[i];
                // 0 stands for "no next character", so the guard below and the '/' test can run at
                // the last index.
                int nextChar = (i + 1) < length ? text[i + 1] : 0;

                switch (currentChar)
                {
                    // A '<' or "</" with nothing after it is plain text, copied by the default case.
                    case '<' when (i + 1) < length && (nextChar != '/' || (i + 2) < length):
                        // A tag starting "</" is a closing tag; any state left from an earlier
                        // opening tag is replaced here.
                        bool IsFinishCommad = nextChar == '/';
                        closureCommand = IsFinishCommad ? NEnumClosureCommands.EndStartClosureCommand : NEnumClosureCommands.None;

                        int newIndex = -1;
                        dtSingleCommand dtCommand = dtSingleCommand.Empty;

                        string commandValue = string.Empty;



                        switch (closureCommand)
                        {
                            case NEnumClosureCommands.None:
                                closureCommand = NEnumClosureCommands.BeginCommand;
                                // For "<b>hi</b>" with i = 0, newIndex comes back as 2, the '>'
                                // position, and the loop's i++ resumes at 'h'.
                                ProcessCommands(i, ref text, out newIndex, out dtCommand, out commandValue);
                                i = newIndex;
                                break;
                            case NEnumClosureCommands.EndStartClosureCommand:
                                if (IsFinishCommad)
                                {
                                    // Steps onto the '/' so ProcessCommands reads the name from
                                    // the next character, which the guard above proves exists.
                                    i = i + 1;
                                    closureCommand = NEnumClosureCommands.BeginFinishClosureCommand;
                                    ProcessCommands(i, ref text, out newIndex, out dtCommand, out commandValue);
                                    i = newIndex;
                                }
                                break;
                        }



                        break;
                    // A '>' is never appended, whether it ends a tag or stands alone in the text;
                    // it only advances the state of an opening tag.
                    case '>':
                        switch (closureCommand)
                        {
                            case NEnumClosureCommands.BeginCommand:
                                closureCommand = NEnumClosureCommands.EndStartClosureCommand;
                                break;
                            case NEnumClosureCommands.BeginFinishClosureCommand:
                                closureCommand = NEnumClosureCommands.EndFinishClosureCommand;
                                break;
                        }
                        break;
                    default:
                        // Characters reach the builder only here and in no other step, so
                        // everything not consumed as a tag is kept in its original order.
                        M_StringBuilder.Append(text[i]);
                        break;
                }

                // Finished-opening and closing-tag states fall back to None at once, while
                // BeginCommand is kept until a later '>' or '<' changes it.
                switch (closureCommand)
                {
                    case NEnumClosureCommands.BeginCommand:
                        break;
                    case NEnumClosureCommands.EndStartClosureCommand:
                        closureCommand = NEnumClosureCommands.None;
                        break;
                    case NEnumClosureCommands.BeginFinishClosureCommand:
                        closureCommand = NEnumClosureCommands.None;
                        break;
                    case NEnumClosureCommands.EndFinishClosureCommand:
                        break;
                }

            }

            processedText = M_StringBuilder.ToString();
        }



        private void ProcessCommands(int i, ref string text, out int newIndex, out dtSingleCommand command, out string commandValue)
        {
            // Moves from the '<' (or the '/') to the first letter of the name; newIndex keeps that
            // spot as the fallback when nothing matches.
            i = i + 1;
            newIndex = i;
            command = dtSingleCommand.Empty;
            commandValue = string.Empty;

            string key = text[i].ToString();

            // With no group for this letter the loop is skipped, and scanning resumes at the
            // name's first letter, so "</x>" leaves just "x".
            if (M_CommandGroups.ContainsKey(key))
            {
                dtGroupCommands group = M_CommandGroups[key];
                List<dtSingleCommand> commands = group.SingleCommands;
                bool loop = true;


                bool hasProperties = false;

                string commandText = string.Empty;

                string valText = string.Empty;

                while (loop)
                {
                    // Text that ends before a known name or its '>' holds no tag: i goes back to
                    // the name's first letter, so the letters pass through as for "<x>".
                    if (i >= text.Length) { i = newIndex; break; }

                    // After this read, i is the index of the character following c.
                    char c = text[i++];

                    if (!hasProperties)
                    {
                        // The name grows one character at a time; for "<color" the comparisons
                        // fail on "c", "co", "col" and "colo" and match on "color".
                        commandText += c;
                        for (int ic = 0; ic < commands.Count; ic++)
                        {
                            dtSingleCommand singleCommand = commands[ic];

                            if (commandText == singleCommand.Commnad)
                            {
                                // Skips the character after the name, which is the '>' of a tag
                                // without properties and the space in <color color="blue">.
                                i = i + 1;
                                command = singleCommand;
                                // Opening tags with properties keep looping to collect everything
                                // up to '>' as the value. For example, <color color="blue"> gives
                                // the value color="blue". A closing tag ends at its '>'.
                                loop = singleCommand.HasProperties && (i > text.Length || text[i - 1] != '>');
                                hasProperties = loop;
                                break;
                            }
                        }
                    }
                    else
                    {

                        if (c == '>')
                        {
                            commandValue = valText;
                            loop = false;
                            // Together with the final i - 1 below, scanning resumes on this '>',
                            // which moves the outer state from BeginCommand to
                            // EndStartClosureCommand.
                            i = i - 1;
                        }
                        else
                        {
                            valText += c;
                        }
                    }
                }

            }

            // The returned index is one before where scanning should resume, because the caller's
            // for loop adds one.
            newIndex = i = (i - 1);


        }
    }
}
