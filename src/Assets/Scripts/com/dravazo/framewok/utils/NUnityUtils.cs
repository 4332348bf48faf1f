/*
 * Provides static helpers for Unity scenes, with no shared mutable state beyond a few public
 * static fields. Text measuring and wrapping walk a string glyph by glyph through the TextMesh
 * font. They sum advances in font units and convert to world units by dividing by TextFactorSize
 * and multiplying by characterSize, and the first glyph that reports a size fixes the line height.
 * Camera helpers read the viewport and orthographic size, the raycast overloads cast from each
 * enabled camera of the requested projection, and the factory methods build meshes, sprites, text
 * meshes and clones, optionally parented. Hierarchy searches go breadth-first, using a list as a
 * queue and enqueuing only objects for which HasGameObjectChildrens is true.
 */
using Assets.Scripts.com.dravazo.framewok.components.sound;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using Assets.Scripts.com.dravazo.framewok.gui_components;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.dravazo.framewok.core;
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.utils
{
    /// <summary>
    /// Holds only static members, so it is used without an instance.
    /// </summary>
    public class NUnityUtils
    {
        /// <summary>
        /// Rect is a struct, so CreateSprite edits a copy of this value and leaves the field itself
        /// at all zeros.
        /// </summary>
        public static Rect M_EMPTY_RECT = new Rect();

        public static Type TYPE_COMPONENT = typeof(Component);
        public static Type TYPE_GameObject = typeof(GameObject);

        /// <summary>
        /// Character codes compared against chars in the text routines; among them only JumpLine
        /// (line feed) and WhiteSpace (space) take part in the measuring and wrapping code in this
        /// class.
        /// </summary>
        public const int CharASCII_JumpLine = 0x0A;
        public const int CharASCII_WhiteSpace = 0x20;
        public const int CharASCII_Slash = 0x2F;
        public const int CharASCII_Lower = 0x3C;
        public const int CharASCII_Greater = 0x3E;
        public const int CharASCII_BackSlash = 0x5C;

        /// <summary>
        /// Divisor from font-unit advances to world units, always paired with
        /// TextMesh.characterSize: world = advance / 10 * characterSize, so an advance of 20 at
        /// characterSize 0.5 gives 1.0.
        /// </summary>
        public const float TextFactorSize = 10.0F;

        /// <summary>
        /// Returns true only when a synchronous HTTP request to a fixed public host completes and
        /// the response carries at least one header; the caller blocks until then.
        /// </summary>
        public static bool HasInternetConnection()
        {
            WebClient webClient = null;
            Stream stream = null;
            bool isInternetConnection = false;

            try
            {
                webClient = new WebClient();
                // OpenRead returns once the response headers have arrived; the body stream is
                // never read, only disposed.
                stream = webClient.OpenRead("http://www.google.com");
                isInternetConnection = webClient.ResponseHeaders != null && webClient.ResponseHeaders.Count > 0;
            }
            catch (Exception)
            {
                // Any exception, such as a name lookup failure, a refused connection or a timeout,
                // counts as no connection.
                isInternetConnection = false;
            }
            finally
            {
                // The client and stream are disposed in finally so the connection is released
                // whether or not the request threw.
                if (webClient != null)
                    webClient.Dispose();

                if (stream != null)
                    stream.Dispose();

                webClient = null;
                stream = null;
            }

            return isInternetConnection;
        }

        /// <summary>
        /// Unity overloads == so that a destroyed object compares equal to null while the C#
        /// reference is still set; this is true only in that case, and false both for a plain null
        /// reference and for a live object.
        /// </summary>
        public static bool IsGameDestroyed(GameObject gameObject)
        {
            return (gameObject == null && !ReferenceEquals(gameObject, null));
        }

        /// <summary>
        /// Maps screen pixel (0,0) and (pixelWidth, pixelHeight) to world space, giving the
        /// lower-left and upper-right corners of the camera's pixel area.
        /// </summary>
        public static void ComputeResponsiveScreenPoints(Camera camera, out Vector3 leftBottom, out Vector3 rightTop)
        {
            Vector3 init_vector = Vector3.zero;
            Vector3 end_vector = Vector3.zero;

            end_vector.x = camera.pixelWidth;
            end_vector.y = camera.pixelHeight;
            // Screen z is distance from the camera, so z 0 puts both points on the camera plane;
            // that gives the view's extent for an orthographic camera, while a perspective camera
            // maps both points to its own position.
            end_vector.z = 0;

            leftBottom = camera.ScreenToWorldPoint(init_vector);
            rightTop = camera.ScreenToWorldPoint(end_vector);
        }

        /// <summary>
        /// All outputs stay zero when the object has no SpriteRenderer. size and center come
        /// straight from the renderer's world bounds. The four limits are measured around the
        /// bounds center, which already holds the object's position.
        /// </summary>
        public static void ComputeGOSpriteRendererLimits(GameObject go, out float left, out float right, out float up, out float down, out Vector2 size, out Vector2 center)
        {
            left = right = up = down = 0.0F;
            size = center = Vector2.zero;

            SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
            if (renderer != null)
            {
                Vector3 render_center = renderer.bounds.center;
                Vector3 render_extends = renderer.bounds.extents;
                Vector3 render_size = renderer.bounds.size;
                // Using the bounds center means left, right, up and down equal the bounds' min and
                // max; for center (2,1) and extents (0.5,0.25) they are 1.5, 2.5, 1.25 and 0.75.
                Vector3 render_position = render_center;

                size.x = render_size.x;
                size.y = render_size.y;
                center.x = render_center.x;
                center.y = render_center.y;
                left = render_position.x - render_extends.x;
                right = render_position.x + render_extends.x;
                up = render_position.y + render_extends.y;
                down = render_position.y - render_extends.y;
            }
        }

        /// <summary>
        /// Walks every node of the document breadth-first and detaches each comment node from its
        /// parent, including comments directly under the document node.
        /// </summary>
        public static void XmlDocumentRemoveComments(XmlDocument document)
        {
            XmlNodeList children_nodes = document.ChildNodes;
            List<XmlNode> Q_nodes = new List<XmlNode>();
            // Children are copied into the queue rather than iterated in place, because ChildNodes
            // is a live list and removing a comment during iteration would shift later indices and
            // skip a sibling.
            for (int i = 0; i < children_nodes.Count; i++)
            {
                Q_nodes.Add(children_nodes.Item(i));
            }

            while (Q_nodes.Count > 0)
            {
                XmlNode node = Q_nodes[0];
                children_nodes = node.ChildNodes;
                for (int i = 0; i < children_nodes.Count; i++)
                {
                    // A node's children are queued before the node may be removed, so the walk
                    // never depends on a detached node; comment nodes have no children anyway.
                    Q_nodes.Add(children_nodes.Item(i));
                }

                if (node.NodeType == XmlNodeType.Comment)
                {
                    node.ParentNode.RemoveChild(node);
                }

                Q_nodes.RemoveAt(0);
            }
        }

        /// <summary>
        /// Returns the highest depth among enabled cameras; with no cameras the starting value
        /// comes back, int.MinValue as a float (-2147483648).
        /// </summary>
        public static float GetMaxDepthFromCameras()
        {
            float maxDeph = int.MinValue;
            for (int i = 0; i < Camera.allCameras.Length; i++)
            {
                Camera camera = Camera.allCameras[i];
                if (camera.depth > maxDeph)
                {
                    maxDeph = camera.depth;
                }
            }

            return maxDeph;
        }

        /// <summary>
        /// Measures one glyph at the TextMesh's font size and style; unlike GetTextSize,
        /// characterSize is not applied, so the result is glyph metrics divided by TextFactorSize
        /// only.
        /// </summary>
        public static Vector2 GetCharSize(TextMesh textMesh, char value)
        {
            Vector2 size = Vector2.zero;

            Font font = textMesh.font;
            CharacterInfo characterInfo;
            // When the font holds no glyph for value, characterInfo keeps its default values and
            // the returned size is zero.
            font.GetCharacterInfo(value, out characterInfo, textMesh.fontSize, textMesh.fontStyle);

            size.x = characterInfo.advance / TextFactorSize;
            size.y = characterInfo.glyphHeight / TextFactorSize;

            return size;
        }

        /// <summary>
        /// Measures ProcessedText, falling back to Text only when ProcessedText is the empty
        /// string.
        /// </summary>
        public static Vector2 GetTextSize(NTextfield textfield)
        {
            float baseSize = 0;
            string message = (textfield.ProcessedText == string.Empty) ? textfield.Text : textfield.ProcessedText;
            return GetTextSize(textfield, message, out baseSize);
        }

        public static Vector2 GetTextSize(NTextfield textfield, out float baseSize)
        {
            string message = (textfield.ProcessedText == string.Empty) ? textfield.Text : textfield.ProcessedText;
            return GetTextSize(textfield, message, out baseSize);
        }

        /// <summary>
        /// Returns width as the widest line and height as line height times line count, both in
        /// world units; baseSize receives the height of a single line. For "ab\ncd" with advance 10
        /// per glyph, glyph size 20 and characterSize 1, baseSize is 2, the width is 20 / 10 = 2
        /// and the height is 2 + 2 = 4.
        /// </summary>
        public static Vector2 GetTextSize(NTextfield textfield, string message, out float baseSize)
        {
            baseSize = 0;

            TextMesh textMesh = textfield.TextMesh;
            Font font = textMesh.font;

            Vector2 size = Vector2.zero;
            bool computeBaseLine = false;
            float glyphHeight = 0;
            float resultWidth = 0;
            // An empty message skips the loop and returns a zero size with baseSize 0.
            int len = message.Length;
            for (int i = 0; i < len; i++)
            {
                bool adv = true;
                CharacterInfo characterInfo;
                char c = message[i];

                font.GetCharacterInfo(c, out characterInfo, textMesh.fontSize, textMesh.fontStyle);
                // Line height is fixed by the first glyph with a nonzero size; if every glyph
                // reports size 0, baseSize stays 0 and the returned height is 0.
                if (characterInfo.size != 0 && !computeBaseLine)
                {
                    computeBaseLine = true;
                    glyphHeight = characterInfo.size;
                    baseSize = glyphHeight * textMesh.characterSize / TextFactorSize;
                    size.y = baseSize;
                }

                // A line feed closes the current line: its width is kept if it is the widest, x
                // restarts and one line height is added, and the feed's own advance is not
                // counted.
                switch (c)
                {
                    case (char)CharASCII_JumpLine:
                        {
                            if (size.x > resultWidth)
                            {
                                resultWidth = size.x;
                            }

                            size.x = 0;
                            size.y += baseSize;
                            adv = false;
                            break;
                        }
                }

                if (adv)
                {
                    // x accumulates raw font-unit advances and is converted to world units only
                    // once at the end, while y is already in world units.
                    size.x += characterInfo.advance;
                }
            }

            // The final line has no closing line feed, so its width is compared here.
            if (size.x > resultWidth)
            {
                resultWidth = size.x;
            }

            size.x = resultWidth / (TextFactorSize) * textMesh.characterSize;

            return size;
        }

        /// <summary>
        /// Delegates to the TextMesh overload that returns the wrapped string.
        /// </summary>
        public static string WrapTextfield(NTextfield textfield, string message, float limit_width)
        {
            return WrapTextfield(textfield.TextMesh, message, limit_width);
        }

        /// <summary>
        /// Runs the same word walk as the string-returning overload below, but discards the built
        /// text and outputs the line-relative width stored at the last word boundary processed; for
        /// "aa bb cc", traced there, resultSize is 5.
        /// </summary>
        public static void WrapTextfield(TextMesh textMesh, string message, float limit_width, out float resultSize)
        {
            float baseSize = 0;

            StringBuilder wrapMessage = new StringBuilder();
            Font font = textMesh.font;

            Vector2 size = Vector2.zero;
            bool computeBaseLine = false;
            float glyphHeight = 0;
            int len = message.Length;
            int last_white_space_pos = 0;
            int pos_white_space = 0;
            int part_sentence_count = 0;
            float last_witdh = 0;

            for (int i = 0; i < len; i++)
            {
                bool adv = true;
                CharacterInfo characterInfo;
                char c = message[i];

                font.GetCharacterInfo(c, out characterInfo, textMesh.fontSize, textMesh.fontStyle);
                if (characterInfo.size != 0 && !computeBaseLine)
                {
                    computeBaseLine = true;
                    glyphHeight = characterInfo.size;
                    baseSize = glyphHeight * textMesh.characterSize / TextFactorSize;
                    size.y = baseSize;
                }

                switch (c)
                {
                    case (char)CharASCII_JumpLine when i + 1 < len:
                        {
                            size.x = 0;
                            size.y += baseSize;
                            adv = false;
                            break;
                        }
                    case (char)CharASCII_WhiteSpace:
                        {
                            last_white_space_pos = pos_white_space;
                            pos_white_space = i;
                            part_sentence_count = pos_white_space - last_white_space_pos;
                            string part_sentence = message.Substring(last_white_space_pos, part_sentence_count);
                            float width = ((size.x + characterInfo.advance) / TextFactorSize * textMesh.characterSize);

                            if (width > limit_width && wrapMessage.Length > 0)
                            {
                                wrapMessage.AppendLine();
                                width -= last_witdh;
                                size.x = width / textMesh.characterSize * TextFactorSize;
                                size.y += baseSize;
                                adv = false;

                                for (int t = 0; t < part_sentence.Length; t++)
                                {
                                    if (part_sentence[t] == CharASCII_WhiteSpace)
                                    {
                                        part_sentence = part_sentence.Substring(1, part_sentence.Length - 1);
                                    }
                                }
                            }

                            wrapMessage.Append(part_sentence);

                            last_witdh = width;

                            break;
                        }
                    default:
                        {
                            if (i + 1 == len)
                            {
                                last_white_space_pos = pos_white_space;
                                pos_white_space = i;
                                part_sentence_count = pos_white_space - last_white_space_pos + 1;
                                string part_sentence = message.Substring(last_white_space_pos, part_sentence_count);
                                float width = ((size.x + characterInfo.advance) / TextFactorSize * textMesh.characterSize);

                                if (width > limit_width && wrapMessage.Length > 0)
                                {
                                    wrapMessage.AppendLine();
                                    width -= last_witdh;
                                    size.x = width / textMesh.characterSize * TextFactorSize;
                                    size.y += baseSize;
                                    adv = false;

                                    for (int t = 0; t < part_sentence.Length; t++)
                                    {
                                        if (part_sentence[t] == CharASCII_WhiteSpace)
                                        {
                                            part_sentence = part_sentence.Substring(1, part_sentence.Length - 1);
                                        }
                                    }
                                }

                                wrapMessage.Append(part_sentence);

                                last_witdh = width;
                            }

                            break;
                        }
                }

                if (adv)
                {
                    size.x += characterInfo.advance;
                }

            }

            resultSize = last_witdh;
        }

        /// <summary>
        /// Rebuilds message word by word, inserting a line break (Environment.NewLine) before a
        /// word whose end would push the line past limit_width in world units. Words run from one
        /// space to the next, and each is flushed when the following space, or the final character,
        /// is reached.
        /// </summary>
        public static string WrapTextfield(TextMesh textMesh, string message, float limit_width)
        {
            float baseSize = 0;
            StringBuilder wrapMessage = new StringBuilder();
            Font font = textMesh.font;

            Vector2 size = Vector2.zero;
            bool computeBaseLine = false;
            float glyphHeight = 0;
            int len = message.Length;
            // pos_white_space starts at 0, so the first word is sliced from the start of the
            // message and, unlike later words, carries no leading space.
            int last_white_space_pos = 0;
            int pos_white_space = 0;
            int part_sentence_count = 0;
            // Width of the current line in world units at the last flushed word boundary;
            // subtracting it from the new total leaves just the width of the word moved onto the
            // next line.
            float last_witdh = 0;

            for (int i = 0; i < len; i++)
            {
                bool adv = true;
                CharacterInfo characterInfo;
                char c = message[i];

                font.GetCharacterInfo(c, out characterInfo, textMesh.fontSize, textMesh.fontStyle);
                if (characterInfo.size != 0 && !computeBaseLine)
                {
                    computeBaseLine = true;
                    glyphHeight = characterInfo.size;
                    baseSize = glyphHeight * textMesh.characterSize / TextFactorSize;
                    size.y = baseSize;
                }

                switch (c)
                {
                    // A line feed inside the text starts a new measured line; its character is not
                    // appended here, but it remains inside the next word's slice, so it still
                    // reaches the output.
                    case (char)CharASCII_JumpLine when i + 1 < len:
                        {
                            size.x = 0;
                            size.y += baseSize;
                            adv = false;
                            break;
                        }
                    // Worked example with limit 5, characterSize 1 and advance 10 per glyph on "aa
                    // bb cc": at the first space the width is 3, so "aa" is appended; at the
                    // second space it is 6 > 5, so a break is added, 6 - 3 = 3 carries over and
                    // "bb" is appended; the last character gives 5, not over the limit, so " cc"
                    // is appended, giving "aa", a break, then "bb cc".
                    case (char)CharASCII_WhiteSpace:
                        {
                            last_white_space_pos = pos_white_space;
                            pos_white_space = i;
                            part_sentence_count = pos_white_space - last_white_space_pos;
                            string part_sentence = message.Substring(last_white_space_pos, part_sentence_count);
                            // The space's own advance is included in the width checked against the
                            // limit.
                            float width = ((size.x + characterInfo.advance) / TextFactorSize * textMesh.characterSize);

                            // A break needs text already in the builder, so the first word is
                            // never moved down, however wide it is.
                            if (width > limit_width && wrapMessage.Length > 0)
                            {
                                wrapMessage.AppendLine();
                                width -= last_witdh;
                                size.x = width / textMesh.characterSize * TextFactorSize;
                                size.y += baseSize;
                                // The space that caused the break is not added to x, so the new
                                // line starts with just the moved word's width.
                                adv = false;

                                // A slice holds at most one space, at its start, so this strips
                                // that space before the word begins the new line.
                                for (int t = 0; t < part_sentence.Length; t++)
                                {
                                    if (part_sentence[t] == CharASCII_WhiteSpace)
                                    {
                                        part_sentence = part_sentence.Substring(1, part_sentence.Length - 1);
                                    }
                                }
                            }

                            wrapMessage.Append(part_sentence);

                            last_witdh = width;

                            break;
                        }
                    default:
                        {
                            // The final character (a closing line break too) has no space after it,
                            // so the last word is flushed here. The +1 includes that character in
                            // the slice.
                            if (i + 1 == len)
                            {
                                last_white_space_pos = pos_white_space;
                                pos_white_space = i;
                                part_sentence_count = pos_white_space - last_white_space_pos + 1;
                                string part_sentence = message.Substring(last_white_space_pos, part_sentence_count);
                                float width = ((size.x + characterInfo.advance) / TextFactorSize * textMesh.characterSize);

                                if (width > limit_width && wrapMessage.Length > 0)
                                {
                                    wrapMessage.AppendLine();
                                    width -= last_witdh;
                                    size.x = width / textMesh.characterSize * TextFactorSize;
                                    size.y += baseSize;
                                    adv = false;

                                    for (int t = 0; t < part_sentence.Length; t++)
                                    {
                                        if (part_sentence[t] == CharASCII_WhiteSpace)
                                        {
                                            part_sentence = part_sentence.Substring(1, part_sentence.Length - 1);
                                        }
                                    }
                                }

                                wrapMessage.Append(part_sentence);

                                last_witdh = width;
                            }

                            break;
                        }
                }

                if (adv)
                {
                    size.x += characterInfo.advance;
                }

            }

            // An empty message returns an empty string.
            return wrapMessage.ToString();
        }

        /// <summary>
        /// Same as the overload below, keeping only the half-extent output.
        /// </summary>
        public static void GetRealSizeOfOrthographicCamera(Camera camera, out Vector2 cameraInitPosition)
        {
            Vector4 renderSize = Vector2.one;
            GetRealSizeOfOrthographicCamera(camera, out cameraInitPosition, out renderSize);
        }

        /// <summary>
        /// Both outputs stay zero unless an orthographic camera is found. A null camera picks the
        /// first orthographic camera among the enabled ones; if none is orthographic, the loop
        /// leaves the last camera checked, which fails the guard below.
        /// </summary>
        public static void GetRealSizeOfOrthographicCamera(Camera camera, out Vector2 cameraInitPosition, out Vector4 renderSize)
        {
            renderSize = Vector4.zero;
            cameraInitPosition = Vector2.zero;

            Camera orthoCamera = camera;

            if (camera == null)
            {
                for (int i = 0; i < Camera.allCameras.Length; i++)
                {
                    orthoCamera = Camera.allCameras[i];
                    if (orthoCamera.orthographic)
                        break;
                }
            }

            if (orthoCamera != null && orthoCamera.orthographic)
            {
                float initWidth = orthoCamera.orthographicSize;
                // Ratio of the viewport rect's width to its height; for a full-screen rect it is
                // 1.
                float initHeight = orthoCamera.rect.width / orthoCamera.rect.height;
                float aspectRadio = (float)Screen.width / (float)Screen.height;

                bool portrait = Screen.width > Screen.height;

                // For a full-screen viewport (rect 1x1) this is half the view width and half the
                // view height, as orthographicSize is already half the height. For example,
                // orthographicSize 5 on 1920x1080 gives x = 5 * 1.777 ≈ 8.89 and y = 5.
                cameraInitPosition.x = orthoCamera.rect.width * initHeight * initWidth * aspectRadio;
                cameraInitPosition.y = orthoCamera.rect.height * initHeight * initWidth;
                // renderSize holds the view edges relative to the camera center as (left, top,
                // right, bottom), using the screen aspect rather than the viewport rect;
                // orthographicSize 5 on 1920x1080 gives about (-8.89, 5, 8.89, -5).
                renderSize.x = -initWidth * aspectRadio;
                renderSize.y = initWidth;
                renderSize.z = initWidth * aspectRadio;
                renderSize.w = -initWidth;
            }
        }

        /// <summary>
        /// Casts a ray from the mouse position through each enabled camera whose projection matches
        /// isOrthographic, and returns true as soon as the nearest 3D collider hit belongs to
        /// gameObject itself; a hit on a child's collider does not count for the parent.
        /// </summary>
        public static bool DoRaycastOnGameObject(bool isOrthographic, GameObject gameObject)
        {
            bool result = false;
            for (int i = 0; i < Camera.allCameras.Length; i++)
            {
                Camera camera = Camera.allCameras[i];
                if (camera.orthographic != isOrthographic)
                    continue;

                Ray ray = camera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit = new RaycastHit();

                bool isHit = Physics.Raycast(ray, out hit);
                if (isHit && hit.transform.gameObject == gameObject)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike the overload above, this does not stop at the first hit: every matching camera is
        /// tried, so the reported object comes from the last camera in Camera.allCameras that hit
        /// something, and null is left when none did.
        /// </summary>
        public static bool DoRaycastOnGameObject(bool isOrthographic, out GameObject gameObject)
        {
            gameObject = null;
            bool result = false;

            for (int i = 0; i < Camera.allCameras.Length; i++)
            {
                Camera camera = Camera.allCameras[i];
                if (camera.orthographic != isOrthographic)
                    continue;

                Ray ray = camera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit = new RaycastHit();

                bool isHit = Physics.Raycast(ray, out hit);

                if (isHit)
                {
                    gameObject = hit.transform.gameObject;
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Same as the mouse overload, but rays start from the given screen position in pixels
        /// instead of Input.mousePosition.
        /// </summary>
        public static bool DoRaycastOnGameObject(bool isOrthographic, Vector3 position, out GameObject gameObject)
        {
            gameObject = null;
            bool result = false;

            for (int i = 0; i < Camera.allCameras.Length; i++)
            {
                Camera camera = Camera.allCameras[i];
                if (camera.orthographic != isOrthographic)
                    continue;

                Ray ray = camera.ScreenPointToRay(position);
                RaycastHit hit = new RaycastHit();

                bool isHit = Physics.Raycast(ray, out hit);

                if (isHit)
                {
                    gameObject = hit.transform.gameObject;
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Saves localPosition before reparenting and restores it after, so the child keeps its
        /// offset relative to the new parent and its world position changes; a null parent moves
        /// the child to the scene root with its world position kept.
        /// </summary>
        public static void SetGameobjectParent(GameObject parent, GameObject child)
        {
            if (parent != null)
            {
                Vector3 local_position = child.transform.localPosition;
                child.transform.parent = parent.transform;
                child.transform.localPosition = local_position;
            }
            else
            {
                child.transform.parent = null;
            }
        }

        /// <summary>
        /// Reshapes Unity's built-in quad so that width and height act as half-sizes: the quad
        /// spans 2*width by 2*height around the object's origin. Only vertex positions are
        /// replaced, so the primitive's triangles and UVs stay in use.
        /// </summary>
        public static GameObject CreatePrimitiveQuad(float width, float height, Color color)
        {
            GameObject go = GameObject.CreatePrimitive(PrimitiveType.Quad);
            go.name = "PrimitiveQuad";

            Vector3[] arrVertex = new Vector3[4];
            arrVertex[0] = new Vector3(-width, -height, 0);
            arrVertex[1] = new Vector3(width, height, 0);
            arrVertex[2] = new Vector3(width, -height, 0);
            arrVertex[3] = new Vector3(-width, height, 0);

            MeshFilter meshFilter = go.GetComponent<MeshFilter>();
            meshFilter.mesh.vertices = arrVertex;

            // The material is tinted with color through the Sprites/Default shader, the same
            // shader used by CreatePrimitiveCircle.
            Material mat = new Material(Shader.Find("Sprites/Default"));
            mat.name = "mtl_sprite";
            mat.color = color;

            MeshRenderer meshRenderer = go.GetComponent<MeshRenderer>();
            meshRenderer.material = mat;
            return go;
        }

        /// <summary>
        /// Builds an object named "PrimitiveCircle" at the scene root with a circle mesh from
        /// CreateCircleMesh and a material tinted with color; no reference is returned.
        /// </summary>
        public static void CreatePrimitiveCircle(float radius, int vertexCount, Color color)
        {
            GameObject circle = new GameObject("PrimitiveCircle");

            MeshFilter filter = circle.AddComponent<MeshFilter>();
            Mesh circleMesh = CreateCircleMesh(radius, vertexCount);

            filter.mesh = circleMesh;

            MeshRenderer circleRenderer = circle.AddComponent<MeshRenderer>();
            circleRenderer.material.shader = Shader.Find("Sprites/Default");
            circleRenderer.material.color = color;
        }

        /// <summary>
        /// Builds a quad centred on the origin with half-sizes width and height, so it spans
        /// 2*width by 2*height, placed at z 0.01 and split into the two triangles (0,1,2) and
        /// (0,2,3).
        /// </summary>
        public static Mesh CreateQuadMesh(float width, float height)
        {
            Mesh mesh = new Mesh();
            mesh.name = "ScriptedMesh";

            mesh.vertices = new Vector3[]
            {
                new Vector3( -width,  -height, 0.01f),
                new Vector3( width, -height, 0.01f),
                new Vector3( width,  height, 0.01f),
                new Vector3( -width,  height, 0.01f)
            };

            mesh.triangles = new int[]
            {
                0, 1, 2,
                0, 2, 3
            };

            mesh.RecalculateNormals();

            return mesh;
        }

        /// <summary>
        /// Builds a triangle fan: vertex 0 is the center and vertices 1 to numVertex lie evenly
        /// around the rim, starting on +x. For numVertex 4 the rim is (r,0), (0,r), (-r,0), (0,-r),
        /// and the triangles are (0,1,2), (0,2,3), (0,3,4) and (0,4,1).
        /// </summary>
        public static Mesh CreateCircleMesh(float radius, int numVertex)
        {
            Mesh mesh = new Mesh();
            mesh.name = "ScriptedCircleMesh";

            Vector3[] vertices = new Vector3[numVertex + 1];
            int[] triangle = new int[numVertex * 3];

            Vector3 vertex = Vector3.zero;
            vertex.x = 0;
            vertex.y = 0;
            vertex.z = 0;
            vertices[0] = vertex;
            for (int i = 0; i < numVertex; i++)
            {
                float angle = i * (Mathf.PI * 2f / numVertex);
                float xx = Mathf.Cos(angle) * radius;
                float yy = Mathf.Sin(angle) * radius;

                Vector3 new_vertex = Vector3.zero;
                new_vertex.x = xx;
                new_vertex.y = yy;
                new_vertex.z = 0;

                vertices[i + 1] = new_vertex;
            }

            int triangle_pos = 0;
            for (int i = 0; i < numVertex; ++i)
            {
                triangle[triangle_pos] = 0;
                triangle[triangle_pos + 1] = i + 1;
                // For the last triangle, i + 2 is numVertex + 1, one past the last vertex; the
                // assignment after the loop replaces it.
                triangle[triangle_pos + 2] = i + 2;
                triangle_pos += 3;
            }

            // Closes the fan back to the first rim vertex. With numVertex 0 the triangle array is
            // empty and this index is -1, so it throws IndexOutOfRangeException.
            triangle[triangle.Length - 1] = 1;

            mesh.vertices = vertices;
            mesh.triangles = triangle;
            mesh.RecalculateNormals();

            return mesh;
        }

        public static Texture2D CreateTexture(string path)
        {
            // Defaults to bilinear filtering and repeat wrapping.
            return CreateTexture(path, FilterMode.Bilinear, TextureWrapMode.Repeat);
        }

        public static Texture2D CreateTexture(string path, FilterMode filterMode, TextureWrapMode wrapMode)
        {
            // The path is relative to a Resources folder and has no extension; when no asset
            // matches, Load returns null and setting filterMode throws a NullReferenceException.
            Texture2D texture = Resources.Load<Texture2D>(path);
            texture.filterMode = filterMode;
            texture.wrapMode = wrapMode;
            return texture;
        }

        public static Sprite CreateSprite(string path)
        {
            // Returns null when no sprite asset matches the path.
            return Resources.Load<Sprite>(path);
        }

        /// <summary>
        /// The rect covers the whole texture and pivot is normalized within it, so Vector2.zero is
        /// the lower-left corner. Sprite.Create's default of 100 pixels per unit applies, so a
        /// 256x128 texture spans 2.56 by 1.28 world units.
        /// </summary>
        public static Sprite CreateSprite(Texture2D texture, Vector2 pivot)
        {
            Rect rect = M_EMPTY_RECT;
            rect.x = 0;
            rect.y = 0;
            rect.width = texture.width;
            rect.height = texture.height;

            return Sprite.Create(texture, rect, pivot);
        }

        public static GameObject CreateSpriteRenderer(string name, Texture2D texture, out SpriteRenderer spriteRenderer)
        {
            // These three overloads use a lower-left pivot unless one is given and pass a null
            // parent name, so the sprite stays at the scene root.
            return CreateSpriteRenderer(name, texture, Vector2.zero, null, out spriteRenderer);
        }

        public static GameObject CreateSpriteRenderer(string name, Texture2D texture)
        {
            SpriteRenderer spriteRenderer;
            return CreateSpriteRenderer(name, texture, Vector2.zero, null, out spriteRenderer);
        }

        public static GameObject CreateSpriteRenderer(string name, Texture2D texture, Vector2 pivot)
        {
            SpriteRenderer spriteRenderer;
            return CreateSpriteRenderer(name, texture, pivot, null, out spriteRenderer);
        }

        /// <summary>
        /// Pass string.Empty or null to skip parenting. When a parent name is given but no object
        /// with that name exists, the sprite stays at the scene root. When parented, it is placed at the
        /// parent's origin.
        /// </summary>
        public static GameObject CreateSpriteRenderer(string name, Texture2D texture, Vector2 pivot, string gameObjectName_Parent, out SpriteRenderer renderer)
        {
            GameObject spriteObject = new GameObject();
            spriteObject.name = name;

            renderer = spriteObject.AddComponent<SpriteRenderer>();
            renderer.sprite = CreateSprite(texture, pivot);

            if (!string.IsNullOrEmpty(gameObjectName_Parent))
            {
                GameObject go_parent = GameObject.Find(gameObjectName_Parent);
                if (go_parent != null)
                {
                    spriteObject.transform.parent = go_parent.transform;
                    spriteObject.transform.localPosition = Vector3.zero;
                }
            }

            return spriteObject;
        }

        /// <summary>
        /// Assigns the given sprite directly and does no parenting.
        /// </summary>
        public static GameObject CreateSpriteRenderer(string name, Sprite sprite, out SpriteRenderer renderer)
        {
            GameObject spriteObject = new GameObject();
            spriteObject.name = name;

            renderer = spriteObject.AddComponent<SpriteRenderer>();
            renderer.sprite = sprite;

            return spriteObject;
        }

        /// <summary>
        /// Adds a new AudioSource on each call, so repeated calls stack several sources on the same
        /// object.
        /// </summary>
        public static AudioSource CreateAudioSoure(GameObject parent)
        {
            return parent.AddComponent<AudioSource>();
        }

        public static GameObject CreateTextMesh(string name, string text, string fontName, int fontSize, float characterSize)
        {
            TextMesh textMesh = null;
            // These overloads pass string.Empty as the parent name, which skips parenting below.
            return CreateTextMesh(name, text, fontName, fontSize, characterSize, string.Empty, out textMesh);
        }

        public static GameObject CreateTextMesh(string name, string text, string fontName, int fontSize, float characterSize, out TextMesh textMesh)
        {
            return CreateTextMesh(name, text, fontName, fontSize, characterSize, string.Empty, out textMesh);
        }

        public static GameObject CreateTextMesh(string name, string text, string fontName, int fontSize, float characterSize, string gameObjectName_Parent, out TextMesh textMesh)
        {
            GameObject textObject = new GameObject();
            textObject.name = name;

            textObject.AddComponent<TextMesh>();
            textMesh = textObject.GetComponent<TextMesh>();
            // The font is loaded from Resources by name; the renderer then takes the font's
            // material so glyphs draw from the font texture, and a name with no matching font
            // leaves font null so reading its material throws.
            textMesh.font = Resources.Load<Font>(fontName);
            textMesh.GetComponent<Renderer>().material = textMesh.font.material;
            textMesh.text = text;
            textMesh.fontSize = fontSize;
            textMesh.characterSize = characterSize;

            // Both renderer lookups rely on the MeshRenderer that Unity adds together with the
            // TextMesh.
            MeshRenderer meshRenderer = textObject.GetComponent<MeshRenderer>();
            // Shadows, light probes and reflection probes are turned off, so the text is lit by
            // none of them.
            meshRenderer.receiveShadows = false;
            meshRenderer.useLightProbes = false;
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;

            // Unlike CreateSpriteRenderer, only string.Empty skips parenting here; a parent name
            // that matches no active object leaves the text at the scene root.
            if (gameObjectName_Parent != string.Empty)
            {
                GameObject go_parent = GameObject.Find(gameObjectName_Parent);
                if (go_parent != null)
                {
                    textObject.transform.parent = go_parent.transform;
                    textObject.transform.localPosition = Vector3.zero;
                }
            }

            return textObject;
        }

        /// <summary>
        /// Clones any Unity object and casts the clone back to the argument's type; the position
        /// overloads use identity rotation unless one is given.
        /// </summary>
        public static T Instantiate<T>(T objectToInstance) where T : UnityEngine.Object
        {
            T result = (T)GameObject.Instantiate(objectToInstance);
            return result;
        }
	
		public static T Instantiate<T>(T objectToInstance, Vector3 position) where T : UnityEngine.Object
		{	
			T result = (T)GameObject.Instantiate(objectToInstance, position, Quaternion.identity);	
			return result;
		}
		
		public static T Instantiate<T>(T objectToInstance, Vector3 position, Quaternion quaternion) where T : UnityEngine.Object
		{	
			T result = (T)GameObject.Instantiate(objectToInstance, position, quaternion);	
			return result;
		}

        /// <summary>
        /// The clone is attached under parentGameObject after creation; setting transform.parent
        /// keeps its world position.
        /// </summary>
        public static TObject Instantiate<TObject>(TObject objectToInstance, GameObject parentGameObject) where TObject : UnityEngine.Object
        {			
            TObject result = (TObject)GameObject.Instantiate(objectToInstance);
            (NCommon.CastGenericTypeToAStrongType<GameObject>(result)).transform.parent = parentGameObject.transform;
            return result;
        }

        /// <summary>
        /// KParent appears in no parameter, so the compiler cannot infer it and calls must name
        /// both type arguments explicitly.
        /// </summary>
        public static TObject Instantiate<TObject, KParent>(TObject objectToInstance, Vector3 position, GameObject parentGameObject) where TObject : UnityEngine.Object
        {			
            TObject result = (TObject)GameObject.Instantiate(objectToInstance, position, Quaternion.identity);
            (NCommon.CastGenericTypeToAStrongType<GameObject>(result)).transform.parent = parentGameObject.transform;
            return result;
        }

        /// <summary>
        /// The clone is attached under the transform of any component passed as toObject.
        /// </summary>
        public static TObject Instantiate<TObject, KParent>(TObject objectToInstance, Vector3 position, Quaternion quaternion, KParent toObject) where TObject : UnityEngine.Object where KParent : Component
        {			
            TObject result = (TObject)GameObject.Instantiate(objectToInstance, position, quaternion);
            (NCommon.CastGenericTypeToAStrongType<GameObject>(result)).transform.parent = toObject.transform;
            return result;
        }

        public static GameObject GetParentFromGameObject(GameObject go)
        {	
            // Returns null for a root object.
            return go.transform.parent != null ? go.transform.parent.gameObject : null;
        }

        /// <summary>
        /// Climbs up to search_depth levels and stops early at the root. With hierarchy A/B/C,
        /// starting from C, depth 1 gives B, depth 5 gives A, and depth 0 or less returns C itself.
        /// </summary>
        public static GameObject SearchParentFromGameObject(GameObject go, int search_depth)
        {	
            GameObject result = go;

            for (int i = 0; i < search_depth; i++)
            {
                if (result.transform.parent != null)
                {
                    result = result.transform.parent.gameObject;
                }
                else
                {
                    break;
                }
            }

            return result;
        }

        public static GameObject GetChildFromParent(string parent_name, string name)
        {
            // GameObject.Find matches only active objects, and the child search below has no null
            // check, so a name with no active match ends in a NullReferenceException.
            return GetChildFromParent(GameObject.Find(parent_name), name);
        }

        /// <summary>
        /// Checks direct children only, in sibling order, inactive ones included, and returns the
        /// first whose name matches, or null.
        /// </summary>
        public static GameObject GetChildFromParent(GameObject parent, string name)
        {
            GameObject child = null;
            int len = parent.transform.childCount;

            for (int i = 0; i < len; i++)
            {
                Transform tr_child = parent.transform.GetChild(i);
                if (tr_child.gameObject.name == name)
                {
                    child = tr_child.gameObject;
                    break;
                }
            }

            return child;
        }

        public static GameObject GetChildFromNestedParents(string parent_name, string name)
        {
            return GetChildFromNestedParents(GameObject.Find(parent_name), name);
        }

        /// <summary>
        /// Searches all descendants level by level, so the shallowest match wins, with sibling
        /// order breaking ties inside a level. A null parent returns null.
        /// </summary>
        public static GameObject GetChildFromNestedParents(GameObject parent, string name)
        {
            GameObject child = null;
            if (parent != null)
            {
                List<GameObject> Q_parents = new List<GameObject>();
                Q_parents.Add(parent);

                while (Q_parents.Count > 0)
                {
                    GameObject go_parent = Q_parents[0];
                    Q_parents.RemoveAt(0);

                    int len = go_parent.transform.childCount;

                    for (int i = 0; i < len; i++)
                    {
                        GameObject go_child = go_parent.transform.GetChild(i).gameObject;

                        if (go_child.name == name)
                        {
                            child = go_child;
                            // This break leaves only the child loop; the check after the loop ends
                            // the level-by-level search.
                            break;
                        }
                        else
                        {
                            if (HasGameObjectChildrens(go_child))
                            {
                                Q_parents.Add(go_child);
                            }
                        }
                    }
                    if (child != null)
                    {
                        break;
                    }
                }

                Q_parents = null;
            }

            return child;
        }

        /// <summary>
        /// Collects descendants, not go_parent itself, in breadth-first order, adding a child once
        /// for each listed type it has. A child therefore qualifies with any one type and appears
        /// twice if it has two of them, and passing no types returns an empty list.
        /// </summary>
        public static List<GameObject> GetChildsFromNestedParentWithComponents(GameObject go_parent, params Type[] components)
        {
            List<GameObject> result = new List<GameObject>();

            GameObject parent = go_parent;

            int comp_count = components != null ? components.Length : 0;

            if (parent != null)
            {
                List<GameObject> Q_parents = new List<GameObject>();
                Q_parents.Add(parent);

                while (Q_parents.Count > 0)
                {
                    GameObject current_parent = Q_parents[0];
                    Q_parents.RemoveAt(0);

                    int len = current_parent.transform.childCount;

                    for (int i = 0; i < len; i++)
                    {
                        GameObject go_child = current_parent.transform.GetChild(i).gameObject;

                        for (int k = 0; k < comp_count; k++)
                        {
                            Type component_type = components[k];
                            Component component = go_child.GetComponent(component_type);
                            if (component != null)
                            {
                                result.Add(go_child);
                            }
                        }

                        if (HasGameObjectChildrens(go_child))
                        {
                            Q_parents.Add(go_child);
                        }
                    }
                }

                Q_parents = null;
            }

            return result;
        }

        public static List<GameObject> GetChildsFromNestedParentWithComponents(string parent_name, params Type[] components)
        {
            return GetChildsFromNestedParentWithComponents(GameObject.Find(parent_name), components);
        }

        /// <summary>
        /// Direct children only: a child is kept when it has every listed type, so passing no types
        /// returns all children.
        /// </summary>
        public static List<GameObject> GetChildsFromParentWithComponents(GameObject parent, params Type[] components)
        {
            List<GameObject> result = new List<GameObject>();
            int len = parent.transform.childCount;

            int comp_count = components != null ? components.Length : 0;

            for (int k = 0; k < len; k++)
            {
                GameObject go_child = parent.transform.GetChild(k).gameObject;

                bool allow_search = true;
                for (int i = 0; i < comp_count; i++)
                {
                    Type component_type = components[i];
                    Component component = go_child.GetComponent(component_type);
                    allow_search = component != null;

                    if (!allow_search)
                    {
                        break;
                    }
                }

                if (allow_search)
                {
                    result.Add(go_child);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first direct child having every listed type; with no types that is simply
        /// the first child, and with no children it is null.
        /// </summary>
        public static GameObject GetFirstChildFromParentWithComponents(GameObject parent, params Type[] components)
        {
            GameObject result = null;

            int len = parent.transform.childCount;
            int comp_count = components != null ? components.Length : 0;

            for (int k = 0; k < len; k++)
            {
                GameObject go_child = parent.transform.GetChild(k).gameObject;

                bool allow_search = true;
                for (int i = 0; i < comp_count; i++)
                {
                    Type component_type = components[i];
                    Component component = go_child.GetComponent(component_type);
                    allow_search = component != null;

                    if (!allow_search)
                    {
                        break;
                    }
                }

                if (allow_search)
                {
                    result = go_child;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// FindObjectsOfType returns every active GameObject in the loaded scenes, not only roots.
        /// Each object is kept when its name equals name and it has every listed type, so with no
        /// types every active object with that name is returned.
        /// </summary>
        public static List<GameObject> GetGameObjectsWithComponents(string name, params Type[] components)
        {
            List<GameObject> result = new List<GameObject>();

            GameObject[] allRootObjects = GameObject.FindObjectsOfType<GameObject>();
            int len = allRootObjects.Length;
            int comp_count = components != null ? components.Length : 0;

            for (int i = 0; i < len; i++)
            {
                GameObject child = allRootObjects[i];

                bool allow_search = true;
                if (child.name == name)
                {
                    if (comp_count > 0)
                    {
                        for (int k = 0; k < comp_count; k++)
                        {
                            Type component_type = components[k];
                            Component component = child.GetComponent(component_type);
                            allow_search = component != null;

                            if (!allow_search)
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    allow_search = false;
                }

                if (allow_search)
                {
                    result.Add(child);
                }
            }

            return result;
        }

        /// <summary>
        /// Direct children in sibling order, inactive ones included.
        /// </summary>
        public static List<GameObject> GetGameObjectsFromParent(GameObject parent)
        {
            List<GameObject> result = new List<GameObject>();
            int len = parent.transform.childCount;

            for (int i = 0; i < len; i++)
            {
                GameObject child = parent.transform.GetChild(i).gameObject;
                result.Add(child);
            }

            return result;
        }

        /// <summary>
        /// Returns all descendants, excluding parent, in breadth-first order: A with children B and
        /// C, where B has child D, gives [B, C, D].
        /// </summary>
        public static List<GameObject> GetGameObjectsAndChildsFromParent(GameObject parent)
        {
            List<GameObject> Q_parents = new List<GameObject>();
            List<GameObject> result = new List<GameObject>();

            Q_parents.Add(parent);

            while (Q_parents.Count > 0)
            {
                GameObject go_parent = Q_parents[0];
                Q_parents.RemoveAt(0);

                int len = go_parent.transform.childCount;

                for (int i = 0; i < len; i++)
                {
                    GameObject go_child = go_parent.transform.GetChild(i).gameObject;
                    result.Add(go_child);

                    if (HasGameObjectChildrens(go_child))
                    {
                        Q_parents.Add(go_child);
                    }
                }
            }

            Q_parents = null;

            return result;
        }

        /// <summary>
        /// Counts children whether they are active or not.
        /// </summary>
        public static bool HasGameObjectChildrens(GameObject parent)
        {
            return parent.transform.childCount > 0;
        }

        public static NSoundManager CreateSoundManager(GameObject parent)
        {
            // An empty tag gives the untagged manager named "GO_SoundManager[System]".
            return CreateSoundManager(parent, string.Empty);
        }

        public static NSoundManager CreateSoundManager(GameObject parent, string transferable_tag)
        {
            // The tag goes into the object name, so tag "Menu" gives
            // "GO_SoundManager[System:Menu]".
            string soundManager_name = transferable_tag == string.Empty ? "GO_SoundManager[System]" : "GO_SoundManager[System:" + transferable_tag + "]";
            GameObject soundMangamerObject = null;
            // An existing manager registered under this tag is reused before a new one is created,
            // so repeated calls with one tag return the same component.
            NSoundManager soundManager = WrapperReference.AppRuntime.MainSoundManager.Internal_GetSoundManagerWithTag(transferable_tag);

            if (soundManager != null)
            {
                soundMangamerObject = soundManager.gameObject;
            }
            else
            {
                soundMangamerObject = new GameObject(soundManager_name);
                soundManager = soundMangamerObject.AddComponent<NSoundManager>();

                if (transferable_tag != string.Empty)
                {
                    soundManager.TransferableWithTagsWhenDestroid(transferable_tag);
                }
            }

            // Runs for reused managers too, so an existing manager is moved under the new parent,
            // or to the scene root when parent is null, keeping its local offset.
            SetGameobjectParent(parent, soundMangamerObject);
            return soundManager;
        }
    }
}
