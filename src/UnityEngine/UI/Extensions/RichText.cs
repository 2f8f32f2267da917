using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using Atto;
using CardCreator.Models;
using CardCreator.UI;

namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// A Text component that resolves codes, overlays Image objects on quad tags and optionally
    /// justifies lines. Images are recreated in Update from rects captured during the previous mesh
    /// build.
    /// </summary>
    [AddComponentMenu("UI/Extensions/RichText")]
    [ExecuteInEditMode]
    public class RichText : Text
    {
        private readonly List<Image> imagePool = new List<Image>();
        /// <summary>
        /// The last vertex index of each quad glyph, in the order the tags appear.
        /// </summary>
        private readonly List<int> imagesVertexIndex = new List<int>();
        private readonly List<Rect> rects = new List<Rect>();

        private CardCreator.Logic.InlineGraphicsManager graphicsManager;
        private readonly UIVertex[] m_TempVerts = new UIVertex[4];

        private string previousText = "";
        /// <summary>
        /// Start indices of the quad tags in the output text.
        /// </summary>
        private readonly List<int> indexes = new List<int>();

        [SerializeField]
        private float imageScalingFactor = 1;
        [SerializeField]
        private Vector2 imageOffset = Vector2.zero;
        /// <summary>
        /// Set when the text or mesh changes, and consumed once in Update.
        /// </summary>
        private bool updateQuad;

        [SerializeField]
        private bool justifyText;

        private static readonly Regex codeRegex = new Regex(@"{([^\s]+?)}", RegexOptions.Compiled);
        private static readonly Regex graphicRegex = new Regex(@"<quad name=([^\s]+?) size=(\d*\.?\d+%?) width=(\d*\.?\d+%?) />", RegexOptions.Compiled);
        /// <summary>
        /// Matches everything that yields no glyph vertices: style tags, quad tags, whitespace and
        /// unresolved codes. A code preceded by a zero-width space is not matched, because it is
        /// drawn as literal text.
        /// </summary>
        private static readonly Regex remove_Regex = new Regex(@"<b>|</b>|<i>|</i>|<size=.*?>|</size>|<color=.*?>|</color>|<material=.*?>|</material>|<quad name=([^\s]+?) size=(\d*\.?\d+%?) width=(\d*\.?\d+%?) />|(?<!\u200B){([^\s]+?)}|\s", RegexOptions.Compiled);
        private static readonly Regex imgQuadRegex = new Regex(@"(?<prev>.?)(?<val><quad name=([^\s]+?) size=(\d*\.?\d+%?) width=(\d*\.?\d+%?) />)(?<post>.?)", RegexOptions.Compiled);
        private static readonly Regex iconVariableRegex = new Regex("{[^{}\\r\\n]+}", RegexOptions.Compiled);
        private static readonly Regex colorRegex = new Regex("<color=(#[0-9a-fA-F]{8})>|</color>", RegexOptions.Compiled);
        private static readonly StringBuilder textBuilder = new StringBuilder();
        private static readonly Object thisLock = new Object();

        public ICodeReplacementResolver ReplacementResolver { get; set; }

        public RichTextAnchor RichAlignment { get => GetRichTextAlignment(); set => SetRichTextAlignment(value); }

        /// <summary>
        /// Set the scale factor of the icons in text, default 1
        /// </summary>
        /// <param name="scaling"></param>
        public void SetImageScaling(float scaling)
        {
            if (imageScalingFactor != scaling)
            {
                imageScalingFactor = scaling;
                UpdateGeometry();
            }
        }
        /// <summary>
        /// Set the normalize offset of the icons in text, 2d vector generally scale in range [-1,1], and [0,0] is the center of icon.
        /// </summary>
        /// <param name="offset"></param>
        public void SetImageOffset(Vector2 offset)
        {
            if (imageOffset != offset)
            {
                imageOffset = offset;
                UpdateGeometry();
            }
        }

        private CardCreator.Logic.InlineGraphicsManager GetGraphicsManager()
        {
            if (graphicsManager == null)
            {
                graphicsManager = Atto.Core.Get<CardCreator.Logic.InlineGraphicsManager>();
            }

            return graphicsManager;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Rich text is forced on because quad and colour tags must be parsed for the icon
            // placement to line up.
            supportRichText = true;
            alignByGeometry = true;
        }

        private void Update()
        {
            if (previousText != m_Text)
            {
                updateQuad = true;
                previousText = m_Text;
            }

            lock (thisLock)
            {
                if (updateQuad)
                {
                    UpdateQuadImage();
                    updateQuad = false;
                }
            }
        }

        private void UpdateQuadImage()
        {
            var outputText = GetOutputText();

            var imageMatches = graphicRegex.Matches(outputText);

            // Every image is rebuilt on each update. Destroy takes effect at the end of the frame.
            for (int i = imagePool.Count - 1; i >= 0; --i)
            {
                if (imagePool[i] != null)
                {
                    Destroy(imagePool[i].gameObject);
                    imagePool.RemoveAt(i);
                }
            }

            imagePool.Clear();
            if (imageMatches != null && imageMatches.Count > 0)
            {
                for (int i = 0; i < imageMatches.Count; i++)
                {
                    Color iconColor = Color.clear;
                    string subString = outputText.Substring(0, imageMatches[i].Index);
                    var colorMatches = colorRegex.Matches(subString);

                    if (colorMatches != null && colorMatches.Count > 0)
                    {
                        // Only the last colour tag before the icon counts. If that tag is a
                        // closing tag, group 1 is empty and no markup tint is used, even inside an
                        // outer colour. Only 8-digit hex colours match.
                        var match = colorMatches[colorMatches.Count - 1];

                        if (match.Groups.Count > 1)
                        {
                            if (!string.IsNullOrEmpty(match.Groups[1].Value))
                            {
                                iconColor = match.Groups[1].Value.HexadecimalToColor();
                            }
                        }
                    }

                    Vector2 imgOffset = Vector2.zero;
                    Vector2 imgScale = Vector2.one;

                    var gameObject = DefaultControls.CreateImage(new DefaultControls.Resources());
                    gameObject.layer = this.gameObject.layer;

                    var name = imageMatches[i].Groups[1].Value;

                    var image = gameObject.GetComponent<Image>();
                    image.preserveAspect = true;
                    image.enabled = true;
                    // The image stays invisible until the graphics manager supplies a sprite.
                    image.color = Color.clear;

                    GetGraphicsManager().Get(name, icon =>
                    {
                        if (icon != null)
                        {
                            image.sprite = icon.Sprite;

                            if (iconColor != Color.clear)
                            {
                                image.color = iconColor;
                            }
                            else if (icon.Tint != Color.clear)
                            {
                                // The icon's own tint is used with the text's alpha. Without a
                                // tint, the icon takes the text colour.
                                image.color = new Color(icon.Tint.r, icon.Tint.g, icon.Tint.b, color.a);
                            }
                            else
                            {
                                image.color = color;
                            }

                            imgOffset = icon.Offset;
                            imgScale = icon.Scale == Vector2.zero ? Vector2.one : icon.Scale;
                        }
                    });

                    if (rects.Count > 0 && i < rects.Count)
                    {
                        // rects come from the last mesh population. imgOffset and imgScale only
                        // apply here if the graphics manager ran the callback before this point.
                        image.rectTransform.anchoredPosition = rects[i].center + imgOffset;
                        image.rectTransform.sizeDelta = new Vector2(rects[i].width * imgScale.x, rects[i].height * imgScale.y);

                        // A non-unit icon scale turns off preserveAspect so the sprite stretches
                        // to the scaled rect.
                        if (imgScale != Vector2.one)
                        {
                            image.preserveAspect = false;
                        }
                    }

                    gameObject.transform.SetParent(rectTransform, false);

                    imagePool.Add(image);
                }
            }
        }


        public override void SetVerticesDirty()
        {
            base.SetVerticesDirty();
            updateQuad = true;

            // The maximum best-fit size is recomputed on every dirty mark, so it follows canvas
            // size changes.
            resizeTextMaxSize = GetFontRenderSize(fontSize);
        }

        private int GetFontRenderSize(int fontSize)
        {
            int result = fontSize;

            RectTransform thisCanvasRect = null;

            if (GetComponentInParent<CardCreator.UI.FormatLayerController>() != null)
            {
                thisCanvasRect = GetComponentInParent<CardCreator.UI.FormatLayerController>().transform as RectTransform;
            }
            else if (GetComponentInParent<CardCreator.UI.CollectionLayerController>() != null)
            {
                thisCanvasRect = GetComponentInParent<CardCreator.UI.CollectionLayerController>().transform as RectTransform;
            }

            if (thisCanvasRect != null)
            {
                float referenceWidth = Atto.Core.Get<ThumbnailGenerator>().ReferenceMaxCardSize;
                float currentWidth = thisCanvasRect.rect.width;
                float currentHeight = thisCanvasRect.rect.height;

                // Scales by the canvas's longer side. For example, with fontSize 40, a 1024x768
                // canvas and a reference of 512, the ratio is 2 and the result is 80. With neither
                // layer controller above, fontSize is returned unchanged.
                float widthRatio = (currentWidth > currentHeight ? currentWidth : currentHeight) / referenceWidth;

                result = Mathf.RoundToInt(fontSize * widthRatio);
            }

            return result;
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            var origText = m_Text;
            // The generator lays out the processed text, and the authored text with its codes is
            // restored afterwards.
            m_Text = GetOutputText();
            m_Text = m_Text.Replace("\r", "");

            if (justifyText)
            {
                PopulateJustifiedText(toFill);
            }
            else
            {
                base.OnPopulateMesh(toFill);
            }

            m_Text = origText;

            PopulateImageVertices(toFill);
            // Makes the next Update rebuild the images from the rects just computed.
            updateQuad = true;
        }


        private void PopulateJustifiedText(VertexHelper toFill)
        {
            if (font == null)
            {
                return;
            }

            m_DisableFontTextureRebuiltCallback = true;

            var orgSize = rectTransform.rect.size;
            var orgAnchor = alignment;

            // Lines are generated flush left within the same vertical band, so the extra width can
            // be added after the spaces from the left edge.
            switch (alignment)
            {
                case TextAnchor.LowerLeft:
                case TextAnchor.LowerCenter:
                case TextAnchor.LowerRight:
                    alignment = TextAnchor.LowerLeft;
                    break;

                case TextAnchor.MiddleLeft:
                case TextAnchor.MiddleCenter:
                case TextAnchor.MiddleRight:
                    alignment = TextAnchor.MiddleLeft;
                    break;

                case TextAnchor.UpperLeft:
                case TextAnchor.UpperCenter:
                case TextAnchor.UpperRight:
                    alignment = TextAnchor.UpperLeft;
                    break;
            }

            var generationSettings = GetGenerationSettings(orgSize);
            cachedTextGenerator.PopulateWithErrors(m_Text, generationSettings, gameObject);

            // Restored right after generation so the component's alignment property is never left
            // changed.
            alignment = orgAnchor;

            var verts = cachedTextGenerator.verts;
            var lines = cachedTextGenerator.lines;

            float unitsPerPixel = 1 / pixelsPerUnit;

            Vector2 roundingOffset = verts.Count > 0 ? (Vector2)verts[0].position * unitsPerPixel : Vector2.zero;
            roundingOffset = PixelAdjustPoint(roundingOffset) - roundingOffset;

            // Vertex index at the start of each line
            var vertLineStarts = GetVertLineStarts(cachedTextGenerator, m_Text);

            // Remember indexes of spaces in each line
            var spaceIndices = GetSpaceIndices(cachedTextGenerator, m_Text);

            // Remember free width at the end of each line
            var lineTrailings = GetLineTrailings(cachedTextGenerator, m_Text);

            toFill.Clear();

            int spaceIndexSum = 0;

            int lineIndex = 0;
            int spaceIndex = 0;
            float sizeToFill = 0;

            for (int i = 0; i < verts.Count; ++i)
            {
                int tempVertsIndex = i & 3;

                // At the start of a glyph that follows a space, the line's trailing width is split
                // evenly among its spaces. The running shift then moves this glyph and every later
                // glyph on the line.
                if (tempVertsIndex == 0 && spaceIndices[lineIndex].Count > spaceIndex && spaceIndexSum == spaceIndices[lineIndex][spaceIndex])
                {
                    for (int each = 0; each < spaceIndices[lineIndex].Count; each++)
                    {
                        if (spaceIndices[lineIndex][each] == spaceIndexSum)
                        {
                            // For example, 30 pixels of trailing width and 3 spaces shift the
                            // glyphs after each space by 10, 20 and 30. The last glyph then ends
                            // at the right edge. Every line with interior spaces is stretched, the
                            // last line included.
                            sizeToFill += lineTrailings[lineIndex] / spaceIndices[lineIndex].Count;
                            ++spaceIndex;
                        }
                    }
                }


                m_TempVerts[tempVertsIndex] = verts[i];
                m_TempVerts[tempVertsIndex].position *= unitsPerPixel;
                m_TempVerts[tempVertsIndex].position.x += roundingOffset.x + sizeToFill * unitsPerPixel;
                m_TempVerts[tempVertsIndex].position.y += roundingOffset.y;

                if (tempVertsIndex == 3)
                {
                    toFill.AddUIVertexQuad(m_TempVerts);
                    // Counts emitted glyph quads, which is the same index space used by the space
                    // and line-start lists.
                    ++spaceIndexSum;

                    // New line reached?
                    if (lineIndex + 1 < lines.Count && spaceIndexSum >= vertLineStarts[lineIndex + 1])
                    {
                        ++lineIndex;
                        spaceIndex = 0;
                        sizeToFill = 0;
                    }

                }
            }

            m_DisableFontTextureRebuiltCallback = false;
        }

        private void PopulateImageVertices(VertexHelper toFill)
        {
            m_DisableFontTextureRebuiltCallback = true;
            rects.Clear();
            var vert = new UIVertex();

            for (int i = 0; i < imagesVertexIndex.Count; i++)
            {
                int endIndex = imagesVertexIndex[i];

                if (endIndex < toFill.currentVertCount)
                {
                    // With Unity's glyph vertex order, endIndex is the lower-left corner and
                    // endIndex - 2 is the upper-right. Their difference is the glyph size.
                    toFill.PopulateUIVertex(ref vert, endIndex);
                    Vector2 pos = vert.position;

                    toFill.PopulateUIVertex(ref vert, endIndex - 2);
                    Vector2 size = vert.position;


                    // imageOffset is applied in hundredths of the glyph size, so a value of 100
                    // shifts the rect by one full width or height.
                    Vector2 offset = (size - pos) * imageOffset / 100;
                    // Scaling grows the rect from its lower-left corner. For a 20x20 glyph and
                    // factor 1.5, the rect becomes 30x30 and its centre moves 5 up and right. An
                    // index beyond the current vertex count adds no rect.
                    rects.Add(new Rect(pos + offset, (size - pos) * imageScalingFactor));

                    toFill.PopulateUIVertex(ref vert, endIndex - 3);
                    var pos2 = vert.position;

                    // Moves the remaining three vertices onto the first one, so the placeholder
                    // glyph shrinks to a point under the overlaid Image. Colour and UV still come
                    // from the last vertex.
                    for (int j = endIndex, m = endIndex - 3; j > m; j--)
                    {
                        toFill.PopulateUIVertex(ref vert, endIndex);
                        vert.position = pos2;
                        toFill.SetUIVertex(vert, j);
                    }
                }
            }

            m_DisableFontTextureRebuiltCallback = false;
        }

        private string GetOutputText()
        {
            string outputText = m_Text;
            // Codes and icons are only processed in play mode. Quad vertex indices are still
            // refreshed from whatever text results.
            if (Application.isPlaying)
            {
                outputText = ProcessCodeReplacements(outputText);
                outputText = ProcessInlineGraphics(outputText);
            }
            PopulateImagesVertextIndex(outputText);
            return outputText;
        }

        private string ProcessCodeReplacements(string text)
        {
            string result = text;

            if (ReplacementResolver != null)
            {
                // The builder is static and shared by all instances, so it is emptied before each
                // use.
                textBuilder.Length = 0;
                int imgTagBrStartIdx = 0;

                var codeMatches = codeRegex.Matches(result);

                for (int i = 0; i < codeMatches.Count; i++)
                {
                    var match = codeMatches[i];
                    var replacement = ReplacementResolver.Resolve(match.Groups[1].Value);

                    string subString = result.Substring(imgTagBrStartIdx, match.Index - imgTagBrStartIdx);
                    textBuilder.Append(subString);

                    textBuilder.Append(replacement);

                    // Advances past the text just copied and the whole code, so the next slice
                    // starts right after this code.
                    imgTagBrStartIdx += match.Groups[0].Length + subString.Length;
                }

                textBuilder.Append(result.Substring(imgTagBrStartIdx, result.Length - imgTagBrStartIdx));
                result = textBuilder.ToString();
            }

            return result;
        }

        private string ProcessInlineGraphics(string text)
        {
            string result = text;

            var availableNames = GetGraphicsManager().GetAvailableNames();
            var defaultSizeStr = fontSize;

            var matches = iconVariableRegex.Matches(result);

            for (int i = 0; i < matches.Count; i++)
            {
                var match = matches[i];
                var name = match.Value.Trim(new char[] { '{', '}' });

                if (availableNames.Contains(name))
                {
                    // String.Replace rewrites every occurrence, so a repeated known name is
                    // converted on its first match. The quad size follows the current fontSize.
                    var replaced = "<quad name=" + name + " size=" + defaultSizeStr + " width=1 />";
                    result = result.Replace(match.Value, replaced);
                }
                else
                {
                    // The zero-width space marks this code as visible text, so the vertex index
                    // count above keeps its characters.
                    result = result.Replace(match.Value, "\u200B" + match.Value);
                }
            }

            return result;
        }

        private void PopulateImagesVertextIndex(string text)
        {
            imagesVertexIndex.Clear();

            var matches = graphicRegex.Matches(text);

            indexes.Clear();
            for (int i = 0; i < matches.Count; i++)
            {
                indexes.Add(matches[i].Index);
            }

            if (matches != null && matches.Count > 0)
            {
                for (int j = 0; j < matches.Count; j++)
                {
                    int startIndex = matches[j].Index;

                    int removeCount = 0;
                    var removeMatches = remove_Regex.Matches(text);

                    for (int i = 0; i < removeMatches.Count; i++)
                    {
                        // Tags, codes and whitespace before the quad produce no glyph, so their
                        // lengths are subtracted. Quad starts are excluded here and counted in the
                        // loop below instead.
                        if (removeMatches[i].Index < startIndex && indexes.Contains(removeMatches[i].Index) == false)
                        {
                            removeCount += removeMatches[i].Length;
                        }
                    }

                    for (int i = 0; i < j; i++)
                    {
                        // Each earlier quad tag renders as a single glyph, so all but one of its
                        // characters are subtracted.
                        removeCount += matches[i].Length - 1;
                    }

                    startIndex -= removeCount;

                    // Each glyph owns four vertices, so the quad's last vertex is glyph index * 4
                    // + 3. For example, "a <b>c</b>" followed by a quad tag puts the tag at index
                    // 10. The space and both bold tags remove 8 characters, which leaves glyph 2
                    // and end vertex 11.
                    int endIndex = startIndex * 4 + 3;
                    imagesVertexIndex.Add(endIndex);
                }
            }
        }

        private List<int> GetVertLineStarts(TextGenerator generator, string text)
        {
            var vertLineStarts = new List<int>();
            var lines = generator.lines;
            var allVerts = generator.verts;

            int nextVertexStart, vertexEnd;
            int imgCharCount = 0;

            if (text.Length <= 0)
            {
                return vertLineStarts;
            }
            else
            {
                for (int i = 0; i < lines.Count; ++i)
                {
                    vertLineStarts.Add(imgCharCount);

                    nextVertexStart = lines[i].startCharIdx;
                    vertexEnd = text.Length - 1;

                    if (i + 1 < lines.Count)
                    {
                        vertexEnd = lines[i + 1].startCharIdx;
                    }

                    string tempStr = text.Substring(nextVertexStart, vertexEnd - nextVertexStart);

                    // Each quad tag counts as one glyph. The neighbouring characters captured by
                    // the pattern are put back, and whitespace is dropped because it has no
                    // vertices.
                    tempStr = Regex.Replace(imgQuadRegex.Replace(tempStr, m => m.Groups["prev"].Value + "*" + m.Groups["post"].Value), @"\s+", string.Empty);
                    imgCharCount += tempStr.Length;
                }

                return vertLineStarts;
            }
        }

        private List<List<int>> GetSpaceIndices(TextGenerator generator, string text)
        {
            var result = new List<List<int>>();
            var lines = generator.lines;

            int nextVertexStart, vertexEnd;
            int imgCharCount = 0;

            if (text.Length <= 0)
            {
                return result;
            }
            else
            {
                for (int i = 0; i < lines.Count; ++i)
                {
                    var spaceIndices = new List<int>();

                    nextVertexStart = lines[i].startCharIdx;
                    vertexEnd = text.Length - 1;

                    if (i + 1 < lines.Count)
                    {
                        vertexEnd = lines[i + 1].startCharIdx;
                    }

                    var vertexLength = vertexEnd - nextVertexStart;
                    string tempStr = text.Substring(nextVertexStart, vertexLength);
                    // Trim drops leading and trailing spaces, so only interior spaces receive
                    // extra width.
                    tempStr = imgQuadRegex.Replace(tempStr, m => m.Groups["prev"].Value + "*" + m.Groups["post"].Value).Trim();

                    vertexEnd = tempStr.Length;

                    int offset = 0;
                    for (int j = 0; j < vertexEnd; ++j)
                    {
                        if (tempStr[j] == ' ')
                        {
                            // Records the stripped-stream index of the glyph after the space.
                            // Spaces produce no glyph, so each one found lowers later indices by
                            // one.
                            spaceIndices.Add(imgCharCount + j - offset);

                            ++offset;
                        }
                    }

                    imgCharCount += vertexEnd - offset;

                    result.Add(spaceIndices);
                }

                return result;
            }
        }

        private List<float> GetLineTrailings(TextGenerator generator, string text)
        {
            var result = new List<float>();
            var lines = generator.lines;
            var verts = generator.verts;

            int allVertCount = verts.Count / 4;
            float halfOfWidth = generator.rectExtents.width / 2;

            int nextCharStart, charEnd;
            int imgCharCount = 0;

            if (text.Length <= 0)
            {
                return result;
            }
            else
            {
                for (int i = 0; i < lines.Count; ++i)
                {
                    nextCharStart = lines[i].startCharIdx;
                    charEnd = text.Length;

                    if (i + 1 < lines.Count)
                    {
                        charEnd = lines[i + 1].startCharIdx;
                    }

                    var charLength = charEnd - nextCharStart;
                    string tempStr = text.Substring(nextCharStart, charLength);
                    tempStr = Regex.Replace(imgQuadRegex.Replace(tempStr, m => m.Groups["prev"].Value + "*" + m.Groups["post"].Value), @"\s+", string.Empty);
                    charLength = tempStr.Length;

                    int startCharIndex = imgCharCount + charLength;
                    imgCharCount += charLength;

                    // Gives 0 trailing, and so no stretch, when there is no glyph to measure.
                    if (startCharIndex > 0 && startCharIndex <= allVertCount)
                    {
                        // Vertex 2 of the line's last glyph is its right edge. For example, a
                        // generator rect 300 wide with the last glyph ending at 120 gives 30
                        // trailing.
                        var rightX = verts[(startCharIndex - 1) * 4 + 2].position.x;
                        result.Add(halfOfWidth - rightX);
                    }
                    else
                    {
                        // No vertex, eg null line.
                        result.Add(0);
                    }
                }

                return result;
            }
        }

        private RichTextAnchor GetRichTextAlignment()
        {
            RichTextAnchor result = RichTextAnchor.UpperLeft;

            if (justifyText)
            {
                // A justified layout reports the justify value of its vertical band, whatever the
                // horizontal alignment is.
                switch (alignment)
                {
                    case TextAnchor.UpperLeft:
                    case TextAnchor.UpperCenter:
                    case TextAnchor.UpperRight:
                        result = RichTextAnchor.UpperJustify;
                        break;
                    case TextAnchor.MiddleLeft:
                    case TextAnchor.MiddleCenter:
                    case TextAnchor.MiddleRight:
                        result = RichTextAnchor.MiddleJustify;
                        break;
                    case TextAnchor.LowerLeft:
                    case TextAnchor.LowerCenter:
                    case TextAnchor.LowerRight:
                        result = RichTextAnchor.LowerJustify;
                        break;
                }
            }
            else
            {
                switch (alignment)
                {
                    case TextAnchor.UpperLeft:
                        result = RichTextAnchor.UpperLeft;
                        break;
                    case TextAnchor.UpperCenter:
                        result = RichTextAnchor.UpperCenter;
                        break;
                    case TextAnchor.UpperRight:
                        result = RichTextAnchor.UpperRight;
                        break;
                    case TextAnchor.MiddleLeft:
                        result = RichTextAnchor.MiddleLeft;
                        break;
                    case TextAnchor.MiddleCenter:
                        result = RichTextAnchor.MiddleCenter;
                        break;
                    case TextAnchor.MiddleRight:
                        result = RichTextAnchor.MiddleRight;
                        break;
                    case TextAnchor.LowerLeft:
                        result = RichTextAnchor.LowerLeft;
                        break;
                    case TextAnchor.LowerCenter:
                        result = RichTextAnchor.LowerCenter;
                        break;
                    case TextAnchor.LowerRight:
                        result = RichTextAnchor.LowerRight;
                        break;
                }
            }

            return result;
        }

        private void SetRichTextAlignment(RichTextAnchor richAlignment)
        {

            switch (richAlignment)
            {
                case RichTextAnchor.UpperLeft:
                    alignment = TextAnchor.UpperLeft;
                    justifyText = false;
                    break;
                case RichTextAnchor.UpperCenter:
                    alignment = TextAnchor.UpperCenter;
                    justifyText = false;
                    break;
                case RichTextAnchor.UpperRight:
                    alignment = TextAnchor.UpperRight;
                    justifyText = false;
                    break;
                // Justified layouts are stored as left alignment plus the justify flag, which the
                // getter maps back.
                case RichTextAnchor.UpperJustify:
                    alignment = TextAnchor.UpperLeft;
                    justifyText = true;
                    break;
                case RichTextAnchor.MiddleLeft:
                    alignment = TextAnchor.MiddleLeft;
                    justifyText = false;
                    break;
                case RichTextAnchor.MiddleCenter:
                    alignment = TextAnchor.MiddleCenter;
                    justifyText = false;
                    break;
                case RichTextAnchor.MiddleRight:
                    alignment = TextAnchor.MiddleRight;
                    justifyText = false;
                    break;
                case RichTextAnchor.MiddleJustify:
                    alignment = TextAnchor.MiddleLeft;
                    justifyText = true;
                    break;
                case RichTextAnchor.LowerLeft:
                    alignment = TextAnchor.LowerLeft;
                    justifyText = false;
                    break;
                case RichTextAnchor.LowerCenter:
                    alignment = TextAnchor.LowerCenter;
                    justifyText = false;
                    break;
                case RichTextAnchor.LowerRight:
                    alignment = TextAnchor.LowerRight;
                    justifyText = false;
                    break;
                case RichTextAnchor.LowerJustify:
                    alignment = TextAnchor.LowerLeft;
                    justifyText = true;
                    break;
            }
        }
    }
}
