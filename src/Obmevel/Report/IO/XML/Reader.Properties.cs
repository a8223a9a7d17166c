/*
 * Reads a report layout from XML into report objects, always working from the current node of the
 * shared _reader. LoadContainer and LoadCondition advance through their children with Next. They
 * map each tag name to a small code through per-element symbol tables, call the matching Load
 * method for each child kind, and recurse for nested containers and conditions. Compound
 * properties such as alignment, indents and borders are first collected as flat keys, named by the
 * group name, a dot and a part name, in a PropertyCollection. These keys come from a compact
 * attribute split into tokens, then from dotted attributes, then from nested property elements,
 * and each later source overwrites an earlier one. Only after the closing tag has been read do the
 * Get methods turn these keys into typed values, which are assigned only when the group was
 * present. Containers are registered by name in _containers so that later Condition elements can
 * refer to them.
 */
namespace Obmevel.Report.IO.XML
{
    using System;
    using System.Collections.Generic;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Xml;
    using Obmevel;
    using Obmevel.Graphics;
    using static Obmevel.Graphics.Image;
    using static Obmevel.Graphics.Image.Compressors;
    using static Obmevel.Graphics.Image.Converters;
    using Obmevel.Report;
    using Obmevel.Report.Index;
    using Obmevel.Report.TOC;
    using Obmevel.Utils;
    using Converter = Obmevel.Utils.Converter;

    internal partial class Reader
    {

        #region Загрузка библиотеки из XML

        /// <summary>
        /// Загружает контейнер из XML-узла.
        /// </summary>
        private void LoadContainer(
            IContainer container)
        {

            // Регистрация контейнера
            if(!_containers.ContainsKey(container.Name))
            {
                // Only the first container with a given name is registered. A later container with
                // the same name is still loaded into the report, but every later lookup by that
                // name, as in the Condition branches, returns the first one.
                _containers.Add(
                    container.Name, container);
            }

            // Вызов обратной функции
            if(_report.Callback != null)
            {
                // The callback is notified before this element's size, properties or children are
                // applied to the container.
                _report.Callback.OnContainer(container);
            }

            // Загрузка свойств контейнера
            container.Width =
                LoadWidth(container.Width);
            // Height follows the same pattern as width: the current value goes in and the result
            // of LoadHeight replaces it.
            container.Height =
                LoadHeight(container.Height);

            // The collection lives only for this call and collects keys for all five property
            // groups of this element. The keys are converted to typed values only after the
            // closing tag has been seen, so property elements may appear anywhere among the child
            // elements and still take effect.
            PropertyCollection properties =
                new PropertyCollection();

            // Every group is read here while the reader still sits on the opening tag, because
            // Next moves it away. The compact attribute goes first, e.g. Alignment="Center
            // Bottom", whose tokens give Horizontal=Center and Vertical=Bottom.
            LoadAlignment(
                "Alignment", properties,
                Converter.Split(GetAttribute("Alignment", null)));
            // With path "Alignment", the attributes Alignment.Horizontal and Alignment.Vertical
            // are read. This pass runs after the compact one, so Alignment="Center Bottom"
            // together with Alignment.Vertical="Middle" ends with Horizontal=Center and
            // Vertical=Middle. Absent dotted attributes leave the compact values as they were.
            LoadAlignment("Alignment", "Alignment", properties);

            // With the compact form, each of the four sides gets the same pen tokens. Exactly four
            // tokens also set the corners.
            LoadBorders(
                "Borders", properties,
                Converter.Split(GetAttribute("Borders", null)));
            // The dotted pass for borders reaches further than for the other groups. It also reads
            // Borders.Horizontal, Borders.Vertical, each single side and Borders.Corners, each in
            // compact and dotted form, going from general to specific so that the most specific
            // setting wins.
            LoadBorders("Borders", "Borders", properties);

            LoadSpacings(
                "Spacings", properties,
                Converter.Split(GetAttribute("Spacings", null)));
            // Spacings are read compact first and dotted second, under keys that start with
            // "Spacings.".
            LoadSpacings("Spacings", "Spacings", properties);

            LoadPaddings(
                "Paddings", properties,
                Converter.Split(GetAttribute("Paddings", null)));
            // Paddings use the same two passes under keys that start with "Paddings.".
            LoadPaddings("Paddings", "Paddings", properties);

            LoadBackground(
                "Background", properties,
                Converter.Split(GetAttribute("Background", null)));
            // Background uses the same two passes under keys that start with "Background.", with
            // the dotted attributes overriding the compact one.
            LoadBackground("Background", "Background", properties);

            // Загрузка элементов дочерних контейнеров...
            if(!_reader.IsEmptyElement)
            {
                // An empty element such as a self-closed Container has no closing tag. Reading on
                // from it would consume the parent's following nodes, so the loop runs only for
                // elements that have content.
                bool durable = true;
                while(durable)
                {
                    // Next advances the shared reader. When it reports no further node, the method
                    // returns at once, so the properties collected so far are never applied to the
                    // container.
                    if(!Next())
                    {
                        return;
                    }
                    // Nodes whose names are not keys of _containerSymbols are passed over without
                    // any action.
                    if(_containerSymbols.ContainsKey(_reader.Name))
                    {
                        // The code chooses the kind of child for an opening tag. Code 1 has two
                        // roles: on an opening tag it starts a nested container, and on a closing
                        // tag it ends this one.
                        short item = _containerSymbols[_reader.Name];
                        // Only opening and closing tags are acted on. Other node types with a
                        // known name fall through both cases.
                        switch(_reader.NodeType)
                        {
                        case XmlNodeType.Element:
                            switch(item)
                            {
                            // Контейнер <Container>
                            case 1:
                                // A nested container is loaded by recursion. The inner call reads
                                // up to its own closing tag, so when it returns the outer loop
                                // continues with the next sibling and never sees that inner
                                // closing tag.
                                LoadContainer(container.AddContainer(
                                    GetAttribute("Name", null)));
                                break;
                            // Свойства <.Alignment>
                            case 2:
                                // Property elements among the children are read with an empty
                                // path, so their own bare attributes are read, such as Horizontal
                                // and Vertical. They write into the same collection, so they
                                // override the attribute forms read earlier, and a later property
                                // element overrides an earlier one.
                                LoadAlignment(
                                    "Alignment", "", properties);
                                break;
                            // Свойства <.Borders>
                            case 3:
                                // With an empty path, LoadBorders also walks the property
                                // element's own nested side elements until that element's closing
                                // tag.
                                LoadBorders(
                                    "Borders", "", properties);
                                break;
                            // Свойства <.Spacings>
                            case 4:
                                // A nested Spacings element writes its bare attributes into the
                                // same keys as the attribute forms read earlier.
                                LoadSpacings(
                                    "Spacings", "", properties);
                                break;
                            // Свойства <.Paddings>
                            case 5:
                                // A nested Paddings element writes in the same way, overriding
                                // earlier values part by part.
                                LoadPaddings(
                                    "Paddings", "", properties);
                                break;
                            // Свойства <.Background>
                            case 6:
                                // A nested Background element adds to or replaces the background
                                // keys collected so far.
                                LoadBackground(
                                    "Background", "", properties);
                                break;
                            // Простой текст <QuickText>
                            case 7:
                                // The Content attribute becomes the quick text's content at
                                // creation, and LoadQuickText then reads the rest of the element.
                                LoadQuickText(container.AddQuickText(
                                    GetAttribute("Content", null)));
                                break;
                            // Простое изображение <QuickImage>
                            case 8:
                                {
                                    // The image is fully built before the child item is added.
                                    // Source is combined with a converter and a compressor, each
                                    // parsed from the token list of its own attribute, and
                                    // GetImage produces the image that AddQuickImage receives.
                                    string src =
                                        GetAttribute("Source", null);
                                    // The fully qualified type name is needed because the alias
                                    // Converter in this file refers to Obmevel.Utils.Converter,
                                    // the token splitter used in the argument.
                                    Obmevel.Graphics.Image.Converters.Converter converter =
                                        LoadImageConverter(
                                        Converter.Split(GetAttribute("Converter", null)));
                                    Compressor compressor =
                                        LoadImageCompressor(
                                        Converter.Split(GetAttribute("Compressor", null)));
                                    Obmevel.Graphics.Image image =
                                        GetImage(src, converter, compressor);
                                    LoadQuickImage(container.AddQuickImage(image));
                                    break;
                                }
                            // Простой список <QuickList>
                            case 9:
                                // A quick list takes no attributes at creation; LoadQuickList
                                // fills it from the element.
                                LoadQuickList(
                                    container.AddQuickList());
                                break;
                            // Простая таблица <QuickTable>
                            case 10:
                                LoadQuickTable(
                                    container.AddQuickTable());
                                break;
                            // Текст <Text>
                            case 11:
                                // Each structural child below is created empty by its Add method
                                // and then filled by its own loader from the same reader position.
                                LoadText(container.AddText());
                                break;
                            // Изображение <Image>
                            case 12:
                                {
                                    // Same construction as the QuickImage branch. Only the Add
                                    // method and the loader differ.
                                    string src =
                                        GetAttribute("Source", null);
                                    Obmevel.Graphics.Image.Converters.Converter converter =
                                        LoadImageConverter(
                                        Converter.Split(GetAttribute("Converter", null)));
                                    Compressor compressor =
                                        LoadImageCompressor(
                                        Converter.Split(GetAttribute("Compressor", null)));
                                    Obmevel.Graphics.Image image =
                                        GetImage(src, converter, compressor);
                                    LoadImage(container.AddImage(image));
                                    break;
                                }
                            // Векторная графика <Metafile>
                            case 13:
                                // A metafile is resolved by GetMetafile from the Source attribute
                                // alone, without a converter or compressor.
                                LoadMetafile(container.AddMetafile(
                                    GetMetafile(GetAttribute("Source", null))));
                                break;
                            // Линия <Rule>
                            case 14:
                                LoadRule(container.AddRule());
                                break;
                            // Разрыв <Gap>
                            case 15:
                                LoadGap(container.AddGap());
                                break;
                            // Группа <Group>
                            case 16:
                                // Groups, chains, bands and the table-like children below all
                                // follow the create-then-load pattern.
                                LoadGroup(container.AddGroup());
                                break;
                            // Цепочка <Chain>
                            case 17:
                                LoadChain(container.AddChain());
                                break;
                            // Полоса <Band>
                            case 18:
                                LoadBand(container.AddBand());
                                break;
                            // Таблица <Table>
                            case 19:
                                LoadTable(container.AddTable());
                                break;
                            // Таблица с фиксированными ячейками <Grid>
                            case 20:
                                LoadGrid(container.AddGrid());
                                break;
                            // Поток ячеек <Flow>
                            case 21:
                                LoadFlow(container.AddFlow());
                                break;
                            // Список <List>
                            case 22:
                                LoadList(container.AddList());
                                break;
                            // Древовидная структура <Tree>
                            case 23:
                                LoadTree(container.AddTree());
                                break;
                            // Группа областей <Site>
                            case 24:
                                LoadSite(container.AddSite());
                                break;
                            // Холст <Canvas>
                            case 25:
                                LoadCanvas(container.AddCanvas());
                                break;
                            // Быстрый поворот <Rotator>
                            case 26:
                                LoadRotator(container.AddRotator());
                                break;
                            // Условие <Condition>
                            case 27:
                                // The container named by the Container attribute is looked up in
                                // _containers at this point, so it must have been loaded earlier
                                // in the document. Fit is read as a boolean and defaults to false
                                // when the attribute is absent.
                                LoadCondition(container.AddCondition(
                                    _containers[GetAttribute("Container", null)],
                                    GetAttribute("Fit", false)));
                                break;
                            // Оставшееся расстояние <Stretcher>
                            case 28:
                                LoadStretcher(container.AddStretcher());
                                break;
                            // Разрыв страницы <PageBreak>
                            case 29:
                                // A page break is added with no loader, so any attributes or
                                // content of the element are not read.
                                container.AddPageBreak();
                                break;
                            // Оглавление <TOC>
                            case 30:
                                // A table of contents is created and then filled from its Level
                                // children by LoadTOC.
                                LoadTOC(container.AddTOC());
                                break;
                            // Индекс <Index>
                            case 31:
                                LoadIndex(container.AddIndex());
                                break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            // Only code 1 ends the loop. Closing tags with other codes are passed
                            // over.
                            if(item == 1)
                            {
                                durable = false;
                            }
                            break;
                        }
                    }
                }
            }

            // Подстановка свойств в контейнер
            ContentAlignment alignment =
                GetContentAlignment("Alignment", properties);
            // GetBorders builds a Borders object from whichever sides and corners were collected.
            // If only Borders.Top keys exist, the result has only Top assigned.
            Borders borders =
                GetBorders("Borders", properties);
            Spacings spacings =
                GetSpacings("Spacings", properties);
            Paddings paddings =
                GetPaddings("Paddings", properties);
            Background background =
                GetBackground("Background", properties);

            // Each value is assigned only when its Get method returned one. GetContentAlignment
            // and GetBorders return null when none of their keys were set, so the container keeps
            // its existing alignment or borders in that case.
            if(alignment != null)
            {
                container.Alignment = alignment;
            }
            if(borders != null)
            {
                container.Borders = borders;
            }
            if(spacings != null)
            {
                container.Spacings = spacings;
            }
            if(paddings != null)
            {
                container.Paddings = paddings;
            }
            if(background != null)
            {
                container.Background = background;
            }
        }

        /// <summary>
        /// Загружает контейнер, проверяемый по условию, из XML-узла.
        /// </summary>
        private void LoadCondition(
            ICondition condition)
        {

            // Загрузка элементов дочерних контейнеров...
            if(_reader.IsEmptyElement)
            {
                // An empty condition element has neither children nor a closing tag, so nothing
                // more is read.
                return;
            }

            // When input runs out, the loop simply ends. Unlike LoadContainer, this method has no
            // collected properties left to apply.
            while(Next())
            {
                // _conditionSymbols numbers children differently from _containerSymbols. Code 1 is
                // the condition's own tag: an opening tag starts a nested condition and a closing
                // tag ends this one. A plain container here is code 22.
                if(_conditionSymbols.ContainsKey(_reader.Name))
                {
                    short item = _conditionSymbols[_reader.Name];
                    switch(_reader.NodeType)
                    {
                    case XmlNodeType.Element:
                        switch(item)
                        {
                        // Контейнер <Container>
                        case 1:
                            // A nested condition looks up an already registered container by name
                            // and reads Fit with a default of false, just as the Condition branch
                            // of LoadContainer does.
                            LoadCondition(condition.AddCondition(
                                _containers[GetAttribute("Container", null)],
                                GetAttribute("Fit", false)));
                            break;
                        // Простой текст <QuickText>
                        case 2:
                            // Quick text takes its content from the Content attribute, as it does
                            // inside a container.
                            LoadQuickText(condition.AddQuickText(
                                GetAttribute("Content", null)));
                            break;
                        // Простое изображение <QuickImage>
                        case 3:
                            {
                                string src =
                                    GetAttribute("Source", null);
                                // The converter and compressor come from their token lists,
                                // exactly as in LoadContainer.
                                Obmevel.Graphics.Image.Converters.Converter converter =
                                    LoadImageConverter(
                                    Converter.Split(GetAttribute("Converter", null)));
                                Compressor compressor =
                                    LoadImageCompressor(
                                    Converter.Split(GetAttribute("Compressor", null)));
                                Obmevel.Graphics.Image image =
                                    GetImage(src, converter, compressor);
                                LoadQuickImage(condition.AddQuickImage(image));
                                break;
                            }
                        // Простой список <QuickList>
                        case 4:
                            LoadQuickList(
                                condition.AddQuickList());
                            break;
                        // Простая таблица <QuickTable>
                        case 5:
                            LoadQuickTable(
                                condition.AddQuickTable());
                            break;
                        // Текст <Text>
                        case 6:
                            LoadText(condition.AddText());
                            break;
                        // Изображение <Image>
                        case 7:
                            {
                                string src =
                                    GetAttribute("Source", null);
                                // Same image construction as code 3; only AddImage and LoadImage
                                // differ.
                                Obmevel.Graphics.Image.Converters.Converter converter =
                                    LoadImageConverter(
                                    Converter.Split(GetAttribute("Converter", null)));
                                Compressor compressor =
                                    LoadImageCompressor(
                                    Converter.Split(GetAttribute("Compressor", null)));
                                Obmevel.Graphics.Image image =
                                    GetImage(src, converter, compressor);
                                LoadImage(condition.AddImage(image));
                                break;
                            }
                        // Векторная графика <Metafile>
                        case 8:
                            // A metafile again needs only its Source attribute.
                            LoadMetafile(condition.AddMetafile(
                                GetMetafile(GetAttribute("Source", null))));
                            break;
                        // Линия <Rule>
                        case 9:
                            LoadRule(condition.AddRule());
                            break;
                        // Разрыв <Gap>
                        case 10:
                            LoadGap(condition.AddGap());
                            break;
                        // Группа <Group>
                        case 11:
                            LoadGroup(condition.AddGroup());
                            break;
                        // Цепочка <Chain>
                        case 12:
                            LoadChain(condition.AddChain());
                            break;
                        // Полоса <Band>
                        case 13:
                            LoadBand(condition.AddBand());
                            break;
                        // Таблица <Table>
                        case 14:
                            LoadTable(condition.AddTable());
                            break;
                        // Таблица с фиксированными ячейками <Grid>
                        case 15:
                            LoadGrid(condition.AddGrid());
                            break;
                        // Поток ячеек <Flow>
                        case 16:
                            LoadFlow(condition.AddFlow());
                            break;
                        // Список <List>
                        case 17:
                            LoadList(condition.AddList());
                            break;
                        // Древовидная структура <Tree>
                        case 18:
                            LoadTree(condition.AddTree());
                            break;
                        // Группа областей <Site>
                        case 19:
                            LoadSite(condition.AddSite());
                            break;
                        // Холст <Canvas>
                        case 20:
                            LoadCanvas(condition.AddCanvas());
                            break;
                        // Быстрый поворот <Rotator>
                        case 21:
                            LoadRotator(condition.AddRotator());
                            break;
                        // Контейнер <Container>
                        case 22:
                            // A container inside a condition goes through LoadContainer, so it is
                            // registered by name and later conditions can refer to it.
                            LoadContainer(condition.AddContainer(
                                GetAttribute("Name", null)));
                            break;
                        // Оставшееся расстояние <Stretcher>
                        case 23:
                            LoadStretcher(condition.AddStretcher());
                            break;
                        // Разрыв страницы <PageBreak>
                        case 24:
                            // A page break inside a condition also takes no loader.
                            condition.AddPageBreak();
                            break;
                        // Оглавление <TOC>
                        case 25:
                            LoadTOC(condition.AddTOC());
                            break;
                        // Индекс <Index>
                        case 26:
                            LoadIndex(condition.AddIndex());
                            break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // Returning on code 1 ends this condition. Nested conditions have already
                        // returned from their own recursive calls, so their closing tags never
                        // reach this loop.
                        if(item == 1)
                        {
                            return;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Загружает оставшееся расстояние из XML-узла.
        /// </summary>
        private void LoadStretcher(
            IStretcher stretcher)
        {
            // The current clearance is the fallback, so a missing Clearance attribute leaves the
            // value unchanged.
            stretcher.Clearance =
                GetAttribute(
                "Clearance", stretcher.Clearance);
        }

        #region Оглавление

        /// <summary>
        /// Загружает оглавление из XML-узла.
        /// </summary>
        private void LoadTOC(
            ITOC toc)
        {
            // An empty TOC element adds no levels.
            if(_reader.IsEmptyElement)
            {
                return;
            }

            // Only Level children (code 2) are acted on. The loop ends at the TOC's own closing
            // tag (code 1) or when input runs out.
            while(Next())
            {
                if(_tocSymbols.ContainsKey(_reader.Name))
                {
                    short item = _tocSymbols[_reader.Name];
                    switch(_reader.NodeType)
                    {
                    case XmlNodeType.Element:
                        switch(item)
                        {
                        // Уровень <Level>
                        case 2:
                            // Levels are added in document order, one per Level element.
                            LoadTOCLevel(toc.AddLevel());
                            break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // Closing tags of Level elements with content are read by LoadTOCLevel
                        // itself, so only code 1 reaches this point as the end of the table of
                        // contents.
                        if(item == 1)
                        {
                            return;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Загружает уровень оглавления из XML-узла.
        /// </summary>
        private void LoadTOCLevel(
            Obmevel.Report.TOC.ILevel level)
        {
            // LoadStyle receives the level's current style and returns the style to store, so the
            // style is read before any child node is consumed.
            level.Style = LoadStyle(level.Style);
            // Leader is parsed by member name with Enum.Parse, which here is case-sensitive and
            // throws ArgumentException for a name that is not a LeaderFormat member. The name
            // "Dots" is used when the attribute is absent.
            level.Leader =
                (LeaderFormat)
                Enum.Parse(
                typeof(LeaderFormat),
                GetAttribute("Leader", "Dots"));

            // Indents are collected in three layers, as the container's groups are: the compact
            // Indents attribute, then dotted attributes such as Indents.Left, then any nested
            // indents element.
            PropertyCollection properties =
                new PropertyCollection();

            LoadIndents(
                "Indents", properties,
                Converter.Split(GetAttribute("Indents", null)));
            LoadIndents("Indents", "Indents", properties);

            // Only a level with content has nested elements and a closing tag to read.
            if(!_reader.IsEmptyElement)
            {
                bool durable = true;
                while(durable)
                {
                    // Running out of input returns before the collected indents are applied.
                    if(!Next())
                    {
                        return;
                    }
                    if(_tocLevelSymbols.ContainsKey(_reader.Name))
                    {
                        short item = _tocLevelSymbols[_reader.Name];
                        switch(_reader.NodeType)
                        {
                        case XmlNodeType.Element:
                            switch(item)
                            {
                            // Свойства <.Indents>
                            case 2:
                                // A nested indents element is read with an empty path, so its bare
                                // attributes override the attribute forms.
                                LoadIndents(
                                    "Indents", "", properties);
                                break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            if(item == 1)
                            {
                                durable = false;
                            }
                            break;
                        }
                    }
                }
            }

            // The level's indents are replaced only when at least one side was set. Otherwise the
            // level keeps the indents it already had.
            Indents indents =
                GetIndents("Indents", properties);
            if(indents != null)
            {
                level.Indents = indents;
            }
        }

        #endregion

        #region Индекс

        /// <summary>
        /// Загружает индекс из XML-узла.
        /// </summary>
        private void LoadIndex(
            IIndex index)
        {
            // An empty Index element leaves the index unchanged.
            if(_reader.IsEmptyElement)
            {
                return;
            }

            // The index loop ends at code 1, the index's own closing tag, or when input runs out.
            while(Next())
            {
                if(_indexSymbols.ContainsKey(_reader.Name))
                {
                    short item = _indexSymbols[_reader.Name];
                    switch(_reader.NodeType)
                    {
                    case XmlNodeType.Element:
                        switch(item)
                        {
                        // Алфавит <Alphabet>
                        case 2:
                            // The alphabet is an existing object of the index rather than a new
                            // child. Repeated Alphabet elements load into the same object, and
                            // each one overwrites what the earlier ones set.
                            LoadIndexAlphabet(index.Alphabet);
                            break;
                        // Уровень <Level>
                        case 3:
                            // Each Level element adds a new index level in document order.
                            LoadIndexLevel(index.AddLevel());
                            break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if(item == 1)
                        {
                            return;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Загружает алфавит индекса из XML-узла.
        /// </summary>
        private void LoadIndexAlphabet(
            IAlphabet alphabet)
        {
            // The style is read first, while the reader is still on the Alphabet tag.
            alphabet.Style = LoadStyle(alphabet.Style);

            // The fallback is the name of the current value. A missing attribute therefore goes
            // through ToString and Enum.Parse and returns to the same member, leaving the
            // alignment unchanged.
            alphabet.Alignment =
                (AlphabetAlignment)
                Enum.Parse(
                typeof(AlphabetAlignment),
                    GetAttribute(
                        "Alignment",
                        alphabet.Alignment.ToString()));

            // Indents for the alphabet are collected in the same three layers as for TOC levels.
            PropertyCollection properties =
                new PropertyCollection();

            LoadIndents(
                "Indents", properties,
                Converter.Split(GetAttribute("Indents", null)));
            LoadIndents("Indents", "Indents", properties);

            if(!_reader.IsEmptyElement)
            {
                bool durable = true;
                while(durable)
                {
                    // Running out of input returns before the collected indents are applied to the
                    // alphabet.
                    if(!Next())
                    {
                        return;
                    }
                    if(_indexAlphabetSymbols.ContainsKey(_reader.Name))
                    {
                        short item = _indexAlphabetSymbols[_reader.Name];
                        switch(_reader.NodeType)
                        {
                        case XmlNodeType.Element:
                            switch(item)
                            {
                            // Свойства <.Indents>
                            case 2:
                                LoadIndents(
                                    "Indents", "", properties);
                                break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            if(item == 1)
                            {
                                durable = false;
                            }
                            break;
                        }
                    }
                }
            }

            // The alphabet's indents are replaced only when some side was set.
            Indents indents =
                GetIndents("Indents", properties);
            if(indents != null)
            {
                alphabet.Indents = indents;
            }
        }

        /// <summary>
        /// Загружает уровень индекса из XML-узла.
        /// </summary>
        private void LoadIndexLevel(
            Obmevel.Report.Index.ILevel level)
        {
            // An index level loads its style and indents in the same order as a TOC level, but has
            // no leader.
            level.Style = LoadStyle(level.Style);

            PropertyCollection properties =
                new PropertyCollection();

            LoadIndents(
                "Indents", properties,
                Converter.Split(GetAttribute("Indents", null)));
            LoadIndents("Indents", "Indents", properties);

            // Only a level with content is walked for nested indents elements.
            if(!_reader.IsEmptyElement)
            {
                bool durable = true;
                while(durable)
                {
                    if(!Next())
                    {
                        return;
                    }
                    if(_indexLevelSymbols.ContainsKey(_reader.Name))
                    {
                        short item = _indexLevelSymbols[_reader.Name];
                        switch(_reader.NodeType)
                        {
                        case XmlNodeType.Element:
                            switch(item)
                            {
                            // Свойства <.Indents>
                            case 2:
                                LoadIndents(
                                    "Indents", "", properties);
                                break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            if(item == 1)
                            {
                                durable = false;
                            }
                            break;
                        }
                    }
                }
            }

            // The level keeps its current indents when no side was collected.
            Indents indents =
                GetIndents("Indents", properties);
            if(indents != null)
            {
                level.Indents = indents;
            }
        }

        #endregion

        #endregion


        #region Считывание параметров в коллекцию свойств

        /// <summary>
        /// Задает координаты.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="properties">Коллекция свойств.</param>
        /// <param name="x">Координата, соответствующая левой границе.</param>
        /// <param name="y">Координата, соответствующая верхней границе.</param>
        private void SetPoint(
            string category,
            PropertyCollection properties,
            float x, float y)
        {
            // The dot is added once, so every key reads category, dot, part. A category of "P"
            // gives "P.X" and "P.Y".
            category += ".";
            // The stored value is written back when present, so x and y only fill parts that are
            // still unset. With "P.X" already 5, SetPoint("P", props, 0, 0) keeps X at 5 and sets
            // Y to 0.
            properties.SetValue(
                category + "X",
                properties.GetValue(category + "X", x));
            properties.SetValue(
                category + "Y",
                properties.GetValue(category + "Y", y));
        }

        /// <summary>
        /// Загружает координаты из массива.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="properties">Коллекция свойств.</param>
        /// <param name="values">Значения для категории.</param>
        private void LoadPoint(
            string category,
            PropertyCollection properties,
            string[] values)
        {
            // Null or fewer than two tokens leave the collection unchanged. Tokens after the
            // second are ignored.
            if(values == null ||
                values.Length < 2)           // X Y
            {
                return;
            }
            category += ".";

            // Each token is converted with Converter.ToPoints before it is stored, so the
            // collection holds numbers rather than the original text.
            properties.SetValue(
                category + "X",
                Converter.ToPoints(values[0]));
            properties.SetValue(
                category + "Y",
                Converter.ToPoints(values[1]));
        }

        /// <summary>
        /// Загружает координаты из XML-узла.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="path">Имя вложенного элемента.</param>
        /// <param name="properties">Коллекция свойств.</param>
        private void LoadPoint(
            string category,
            string path,
            PropertyCollection properties)
        {
            category += ".";
            // With a non-empty path, attributes are named path, dot, part, for example "Origin.X".
            // With an empty path, used on a nested property element, the bare names X and Y are
            // read.
            if(path != "")
            {
                path += ".";
            }

            // The stored value, or 0 when none exists, is the fallback for GetAttribute. An absent
            // attribute therefore keeps what the compact form or an earlier pass put there.
            properties.SetValue(
                category + "X",
                GetAttribute(
                    path + "X",
                    properties.GetValue(
                        category + "X", 0f)));
            properties.SetValue(
                category + "Y",
                GetAttribute(
                    path + "Y",
                    properties.GetValue(
                        category + "Y", 0f)));
        }

        /// <summary>
        /// Возвращает координаты из коллекции свойств.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="properties">Коллекция свойств.</param>
        /// <returns>Значение свойства.</returns>
        private Obmevel.Graphics.Point GetPoint(
            string category, PropertyCollection properties)
        {
            category += ".";

            // Unset parts read as 0, so a point that was never collected comes back as (0, 0)
            // rather than null.
            float x = properties.GetValue(category + "X", 0f);
            float y = properties.GetValue(category + "Y", 0f);

            return new Obmevel.Graphics.Point(x, y);
        }

        /// <summary>
        /// Загружает координаты и размеры из массива.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="properties">Коллекция свойств.</param>
        /// <param name="values">Значения для категории.</param>
        private void LoadRectangle(
            string category,
            PropertyCollection properties,
            string[] values)
        {
            // The same rules as LoadPoint apply, with four tokens in the order X Y Width Height.
            // For "0 0 100 50", the ToPoints conversions of 0, 0, 100 and 50 are stored under X,
            // Y, Width and Height.
            if(values == null ||
                values.Length < 4)           // X Y Width Height
            {
                return;
            }
            category += ".";

            properties.SetValue(
                category + "X",
                Converter.ToPoints(values[0]));
            properties.SetValue(
                category + "Y",
                Converter.ToPoints(values[1]));
            properties.SetValue(
                category + "Width",
                Converter.ToPoints(values[2]));
            properties.SetValue(
                category + "Height",
                Converter.ToPoints(values[3]));
        }

        /// <summary>
        /// Загружает координаты и размеры из XML-узла.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="path">Имя вложенного элемента.</param>
        /// <param name="properties">Коллекция свойств.</param>
        private void LoadRectangle(
            string category,
            string path,
            PropertyCollection properties)
        {
            category += ".";
            if(path != "")
            {
                path += ".";
            }

            // Each part falls back to its stored value or 0, so only the attributes that are
            // present change the rectangle.
            properties.SetValue(
                category + "X",
                GetAttribute(
                    path + "X",
                    properties.GetValue(
                        category + "X", 0f)));
            properties.SetValue(
                category + "Y",
                GetAttribute(
                    path + "Y",
                    properties.GetValue(
                        category + "Y", 0f)));
            properties.SetValue(
                category + "Width",
                GetAttribute(
                    path + "Width",
                    properties.GetValue(
                        category + "Width", 0f)));
            properties.SetValue(
                category + "Height",
                GetAttribute(
                    path + "Height",
                    properties.GetValue(
                        category + "Height", 0f)));
        }

        /// <summary>
        /// Возвращает координаты и размеры из коллекции свойств.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="properties">Коллекция свойств.</param>
        /// <returns>Значение свойства.</returns>
        private Obmevel.Graphics.Rectangle GetRectangle(
            string category, PropertyCollection properties)
        {
            category += ".";

            // All parts default to 0, so a rectangle that was never collected is an empty one at
            // the origin.
            float x = properties.GetValue(category + "X", 0f);
            float y = properties.GetValue(category + "Y", 0f);
            float width = properties.GetValue(category + "Width", 0f);
            float height = properties.GetValue(category + "Height", 0f);

            return new Obmevel.Graphics.Rectangle(
                x, y, width, height);
        }

        /// <summary>
        /// Загружает матрицу каждый элемент которой - float.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="properties">Коллекция свойств.</param>
        /// <param name="values">Значения для категории.</param>
        private void LoadMatrix(
            string category,
            PropertyCollection properties,
            string[] values)
        {
            // Six tokens are needed, in the order M11 M12 M21 M22 OffsetX OffsetY. Fewer tokens
            // leave the collection unchanged.
            if(values == null ||
                values.Length < 6)           // [3x2]
            {
                return;
            }
            category += ".";

            // The four coefficients are plain numbers parsed with Converter.NumberFormatInfo
            // rather than the thread's culture. Convert.ToSingle throws FormatException on text
            // that is not a number.
            properties.SetValue(category + "M11",
                Convert.ToSingle(
                values[0], Converter.NumberFormatInfo));
            properties.SetValue(category + "M12",
                Convert.ToSingle(
                values[1], Converter.NumberFormatInfo));
            properties.SetValue(category + "M21",
                Convert.ToSingle(
                values[2], Converter.NumberFormatInfo));
            properties.SetValue(category + "M22",
                Convert.ToSingle(
                values[3], Converter.NumberFormatInfo));
            // The two offsets are lengths, so they go through ToPoints like coordinates, unlike
            // the four coefficients.
            properties.SetValue(
                category + "OffsetX",
                Converter.ToPoints(values[4]));
            properties.SetValue(
                category + "OffsetY",
                Converter.ToPoints(values[5]));
        }

        /// <summary>
        /// Загружает матрицу каждый элемент которой - float из XML-узла.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="path">Имя вложенного элемента.</param>
        /// <param name="properties">Коллекция свойств.</param>
        private void LoadMatrix(
            string category,
            string path,
            PropertyCollection properties)
        {
            category += ".";
            if(path != "")
            {
                path += ".";
            }

            // The fallbacks are 1 for M11 and M22 and 0 for the rest. A matrix given no attributes
            // and no compact value therefore stays the identity.
            properties.SetValue(
                category + "M11",
                GetAttribute(
                    path + "M11",
                    properties.GetValue(
                        category + "M11", 1f)));
            properties.SetValue(
                category + "M12",
                GetAttribute(
                    path + "M12",
                    properties.GetValue(
                        category + "M12", 0f)));
            properties.SetValue(
                category + "M21",
                GetAttribute(
                    path + "M21",
                    properties.GetValue(
                        category + "M21", 0f)));
            properties.SetValue(
                category + "M22",
                GetAttribute(
                    path + "M22",
                    properties.GetValue(
                        category + "M22", 1f)));
            properties.SetValue(
                category + "OffsetX",
                GetAttribute(
                    path + "OffsetX",
                    properties.GetValue(
                        category + "OffsetX", 0f)));
            properties.SetValue(
                category + "OffsetY",
                GetAttribute(
                    path + "OffsetY",
                    properties.GetValue(
                        category + "OffsetY", 0f)));
        }

        /// <summary>
        /// Возвращает матрицу каждый элемент которой - float из коллекции свойств.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="properties">Коллекция свойств.</param>
        /// <returns>Значение свойства.</returns>
        private Obmevel.Graphics.Matrix GetMatrix(
            string category, PropertyCollection properties)
        {
            category += ".";

            // The same defaults apply here, so GetMatrix on an empty collection returns the
            // identity (1, 0, 0, 1, 0, 0).
            float m11 = properties.GetValue(category + "M11", 1f);
            float m12 = properties.GetValue(category + "M12", 0f);
            float m21 = properties.GetValue(category + "M21", 0f);
            float m22 = properties.GetValue(category + "M22", 1f);
            float offsetX = properties.GetValue(category + "OffsetX", 0f);
            float offsetY = properties.GetValue(category + "OffsetY", 0f);

            return new Obmevel.Graphics.Matrix(
                m11, m12, m21, m22, offsetX, offsetY);
        }

        /// <summary>
        /// Загружает выравнивание из массива.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="properties">Коллекция свойств.</param>
        /// <param name="values">Значения для категории.</param>
        private void LoadAlignment(
            string category,
            PropertyCollection properties,
            string[] values)
        {
            if(values == null)
            {
                return;
            }
            // An empty token list, like null, stores nothing.
            int count = values.Length;
            if(count == 0)
            {
                return;
            }
            category += ".";

            // The first token is routed by its value. Top, Middle and Bottom set the vertical
            // part, and any other text sets the horizontal part. Alignment="Bottom" sets only
            // Vertical, while Alignment="Center" sets only Horizontal.
            string horizontal = values[0];
            if(horizontal == "Top" ||
                horizontal == "Middle" ||
                horizontal == "Bottom")
            {
                properties.SetValue(category + "Vertical", horizontal);
            }
            else
            {
                properties.SetValue(category + "Horizontal", horizontal);
            }
            // A second token is always stored as the vertical part, and tokens after it are
            // ignored. "Right Middle" gives Horizontal=Right and Vertical=Middle.
            if(count == 1)
            {
                return;
            }
            properties.SetValue(category + "Vertical", values[1]);
        }

        /// <summary>
        /// Загружает выравнивание из XML-узла.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="path">Имя вложенного элемента.</param>
        /// <param name="properties">Коллекция свойств.</param>
        private void LoadAlignment(
            string category,
            string path,
            PropertyCollection properties)
        {
            category += ".";
            if(path != "")
            {
                path += ".";
            }

            // A part is written only when ContainsAttribute finds it. An absent attribute leaves
            // any value from the compact form in place.
            if(ContainsAttribute(path + "Horizontal"))
            {
                properties.SetValue(category + "Horizontal",
                    GetAttribute(path + "Horizontal", "Left"));
            }
            if(ContainsAttribute(path + "Vertical"))
            {
                properties.SetValue(category + "Vertical",
                    GetAttribute(path + "Vertical", "Top"));
            }
        }

        /// <summary>
        /// Возвращает текстовое выравнивание из коллекции свойств.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="properties">Коллекция свойств.</param>
        /// <returns>
        /// Возвращает <b>null</b>, если ни одно из свойств не найдено.
        /// </returns>
        private TextAlignment GetTextAlignment(
            string category, PropertyCollection properties)
        {
            category += ".";
            // Returns null when neither part was set, so callers keep the target's current
            // alignment. If only one part was set, the other defaults to Left or Top. Enum.Parse
            // is case-sensitive here and throws for a name that is not an Alignment member.
            if(properties.ContainsKey(category + "Horizontal") ||
                properties.ContainsKey(category + "Vertical"))
            {
                Alignment horizontal =
                    (Alignment)
                    Enum.Parse(
                        typeof(Alignment),
                        properties.GetValue(
                            category + "Horizontal",
                            "Left"));
                Alignment vertical =
                    (Alignment)
                    Enum.Parse(
                        typeof(Alignment),
                        properties.GetValue(
                            category + "Vertical",
                            "Top"));

                return new TextAlignment(horizontal, vertical);
            }
            return null;
        }

        /// <summary>
        /// Возвращает выравнивание содержимого из коллекции свойств.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="properties">Коллекция свойств.</param>
        /// <returns>
        /// Возвращает <b>null</b>, если ни одно из свойств не найдено.
        /// </returns>
        private ContentAlignment GetContentAlignment(
            string category, PropertyCollection properties)
        {
            category += ".";
            // Works exactly like GetTextAlignment but builds a ContentAlignment. Only
            // Vertical=Bottom set gives Left and Bottom.
            if(properties.ContainsKey(category + "Horizontal") ||
                properties.ContainsKey(category + "Vertical"))
            {
                Alignment horizontal =
                    (Alignment)
                    Enum.Parse(
                        typeof(Alignment),
                        properties.GetValue(
                            category + "Horizontal",
                            "Left"));
                Alignment vertical =
                    (Alignment)
                    Enum.Parse(
                        typeof(Alignment),
                        properties.GetValue(
                            category + "Vertical",
                            "Top"));

                return new ContentAlignment(horizontal, vertical);
            }
            return null;
        }

        /// <summary>
        /// Возвращает выравнивание номера страницы из коллекции свойств.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="properties">Коллекция свойств.</param>
        /// <returns>
        /// Возвращает <b>null</b>, если ни одно из свойств не найдено.
        /// </returns>
        private PageNumberAlignment GetPageNumberAlignment(
            string category, PropertyCollection properties)
        {
            category += ".";
            // The defaults here are Right and Bottom rather than Left and Top. Only
            // Horizontal=Center set gives Center and Bottom.
            if(properties.ContainsKey(category + "Horizontal") ||
                properties.ContainsKey(category + "Vertical"))
            {
                Alignment horizontal =
                    (Alignment)
                    Enum.Parse(
                        typeof(Alignment),
                        properties.GetValue(
                            category + "Horizontal",
                            "Right"));
                Alignment vertical =
                    (Alignment)
                    Enum.Parse(
                        typeof(Alignment),
                        properties.GetValue(
                            category + "Vertical",
                            "Bottom"));

                return new PageNumberAlignment(horizontal, vertical);
            }
            return null;
        }

        /// <summary>
        /// Загружает отступы из массива.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="properties">Коллекция свойств.</param>
        /// <param name="values">Значения для категории.</param>
        private void LoadIndents(
            string category,
            PropertyCollection properties,
            string[] values)
        {
            if(values == null || values.Length == 0)
            {
                return;
            }
            category += ".";

            // The token count chooses the pattern. One token sets all four sides. Two tokens set
            // left and right from the first and top and bottom from the second. Four tokens set
            // left, right, top and bottom in that order. Three tokens, or more than four, store
            // nothing.
            switch(values.Length)
            {
            default:
                return;
            case 1:
                properties.SetValue(category + "Left",
                    Converter.ToPoints(values[0]));
                properties.SetValue(category + "Right",
                    Converter.ToPoints(values[0]));
                properties.SetValue(category + "Top",
                    Converter.ToPoints(values[0]));
                properties.SetValue(category + "Bottom",
                    Converter.ToPoints(values[0]));
                return;
            // "10 5" stores ToPoints("10") as Left and Right and ToPoints("5") as Top and Bottom.
            case 2:
                properties.SetValue(category + "Left",
                    Converter.ToPoints(values[0]));
                properties.SetValue(category + "Right",
                    Converter.ToPoints(values[0]));
                properties.SetValue(category + "Top",
                    Converter.ToPoints(values[1]));
                properties.SetValue(category + "Bottom",
                    Converter.ToPoints(values[1]));
                return;
            case 3:
                return;
            case 4:
                break;
            }
            // Reached only for exactly four tokens, since every other case returns inside the
            // switch.
            properties.SetValue(category + "Left",
                Converter.ToPoints(values[0]));
            properties.SetValue(category + "Right",
                Converter.ToPoints(values[1]));
            properties.SetValue(category + "Top",
                Converter.ToPoints(values[2]));
            properties.SetValue(category + "Bottom",
                Converter.ToPoints(values[3]));
        }

        /// <summary>
        /// Загружает отступы из XML-узла.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="path">Имя вложенного элемента.</param>
        /// <param name="properties">Коллекция свойств.</param>
        private void LoadIndents(
            string category,
            string path,
            PropertyCollection properties)
        {
            category += ".";
            if(path != "")
            {
                path += ".";
            }

            // The pair attributes are applied before the single sides, so a single side wins.
            // Horizontal="4" with Left="2" gives Left 2 and Right 4.
            if(ContainsAttribute(path + "Horizontal"))
            {
                float val = GetAttribute(
                    path + "Horizontal", 0f);
                properties.SetValue(category + "Left", val);
                properties.SetValue(category + "Right", val);
            }
            if(ContainsAttribute(path + "Vertical"))
            {
                float val = GetAttribute(
                    path + "Vertical", 0f);
                properties.SetValue(category + "Top", val);
                properties.SetValue(category + "Bottom", val);
            }
            if(ContainsAttribute(path + "Left"))
            {
                properties.SetValue(category + "Left",
                    GetAttribute(path + "Left", 0f));
            }
            if(ContainsAttribute(path + "Right"))
            {
                properties.SetValue(category + "Right",
                    GetAttribute(path + "Right", 0f));
            }
            if(ContainsAttribute(path + "Top"))
            {
                properties.SetValue(category + "Top",
                    GetAttribute(path + "Top", 0f));
            }
            if(ContainsAttribute(path + "Bottom"))
            {
                properties.SetValue(category + "Bottom",
                    GetAttribute(path + "Bottom", 0f));
            }
        }

        /// <summary>
        /// Возвращает отступы из коллекции свойств.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="properties">Коллекция свойств.</param>
        /// <returns>
        /// Возвращает <b>null</b>, если ни одно из свойств не найдено.
        /// </returns>
        private Indents GetIndents(
            string category, PropertyCollection properties)
        {
            category += ".";
            // Returns null when no side was set. Otherwise any side that is missing is 0, so a
            // group with only Top=3 yields (0, 0, 3, 0).
            if(properties.ContainsKey(category + "Left") ||
                properties.ContainsKey(category + "Right") ||
                properties.ContainsKey(category + "Top") ||
                properties.ContainsKey(category + "Bottom"))
            {
                float left = properties.GetValue(
                    category + "Left", 0f);
                float right = properties.GetValue(
                    category + "Right", 0f);
                float top = properties.GetValue(
                    category + "Top", 0f);
                float bottom = properties.GetValue(
                    category + "Bottom", 0f);

                return new Indents(
                    left, right, top, bottom);
            }
            return null;
        }

        /// <summary>
        /// Загружает границы из массива.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="properties">Коллекция свойств.</param>
        /// <param name="values">Значения для категории.</param>
        private void LoadBorders(
            string category,
            PropertyCollection properties,
            string[] values)
        {
            // Every side receives the same tokens through LoadPen, so the compact form gives all
            // four sides the same pen settings.
            if(values == null || values.Length == 0)
            {
                return;
            }
            category += ".";

            LoadBorder(category + "Left", properties, values);
            LoadBorder(category + "Right", properties, values);
            LoadBorder(category + "Top", properties, values);
            LoadBorder(category + "Bottom", properties, values);

            // Exactly four tokens also go to the corners, and each corner receives the same list.
            if(values.Length == 4)
            {
                LoadCorners(category + "Corners", properties, values);
            }
        }

        /// <summary>
        /// Загружает горизонтальные границы из массива.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="properties">Коллекция свойств.</param>
        /// <param name="values">Значения для категории.</param>
        private void LoadHorizontalBorders(
            string category,
            PropertyCollection properties,
            string[] values)
        {
            if(values == null || values.Length == 0)
            {
                return;
            }

            // The category passed in already ends with a dot, as LoadBorders passes it, so the
            // keys become for example "Borders.Left". Horizontal covers the Left and Right sides.
            LoadBorder(category + "Left", properties, values);
            LoadBorder(category + "Right", properties, values);
        }

        /// <summary>
        /// Загружает вертикальные границы из массива.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="properties">Коллекция свойств.</param>
        /// <param name="values">Значения для категории.</param>
        private void LoadVerticalBorders(
            string category,
            PropertyCollection properties,
            string[] values)
        {
            if(values == null || values.Length == 0)
            {
                return;
            }

            // Vertical covers the Top and Bottom sides, with the same pen tokens for both.
            LoadBorder(category + "Top", properties, values);
            LoadBorder(category + "Bottom", properties, values);
        }

        /// <summary>
        /// Загружает границы из XML-узла.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="path">Имя вложенного элемента.</param>
        /// <param name="properties">Коллекция свойств.</param>
        private void LoadBorders(
            string category,
            string path,
            PropertyCollection properties)
        {
            category += ".";

            // The side pens are read first with the path unchanged. With path "Borders" they come
            // from attributes under that prefix, and with an empty path from the element's bare
            // attributes. LoadPen decides the exact attribute names.
            LoadBorder(category + "Left", path, properties);
            LoadBorder(category + "Right", path, properties);
            LoadBorder(category + "Top", path, properties);
            LoadBorder(category + "Bottom", path, properties);

            // After this, the more specific forms follow: the Horizontal and Vertical pairs, then
            // the single sides, then the corners, each compact first and dotted second. Each write
            // replaces the one before, so Borders="A" with Borders.Left="B" gives the left side B
            // and the other sides A.
            if(path != "")
            {
                path += ".";
            }

            // The compact Horizontal attribute, for example Borders.Horizontal, sets the Left and
            // Right pens together.
            LoadHorizontalBorders(
                category,
                properties,
                Converter.Split(
                    GetAttribute(
                    path + "Horizontal",
                    null)));
            // The dotted Horizontal attributes are read by passing the longer path down to LoadPen
            // for both sides.
            LoadHorizontalBorders(
                category,
                path + "Horizontal",
                properties);
            LoadVerticalBorders(
                category,
                properties,
                Converter.Split(
                    GetAttribute(
                    path + "Vertical",
                    null)));
            LoadVerticalBorders(
                category,
                path + "Vertical",
                properties);

            // A single side is read after both pairs, so it overrides them for that side only.
            LoadBorder(
                category + "Left",
                properties,
                Converter.Split(
                    GetAttribute(
                    path + "Left",
                    null)));
            LoadBorder(
                category + "Left",
                path + "Left",
                properties);

            LoadBorder(
                category + "Right",
                properties,
                Converter.Split(
                    GetAttribute(
                    path + "Right",
                    null)));
            LoadBorder(
                category + "Right",
                path + "Right",
                properties);

            LoadBorder(
                category + "Top",
                properties,
                Converter.Split(
                    GetAttribute(
                    path + "Top",
                    null)));
            LoadBorder(
                category + "Top",
                path + "Top",
                properties);

            LoadBorder(
                category + "Bottom",
                properties,
                Converter.Split(
                    GetAttribute(
                    path + "Bottom",
                    null)));
            LoadBorder(
                category + "Bottom",
                path + "Bottom",
                properties);

            // The corners are read last, compact then dotted. The corner values from a four-token
            // Borders attribute are therefore overridden by any Corners attribute.
            LoadCorners(
                category + "Corners",
                properties,
                Converter.Split(
                    GetAttribute(path + "Corners", null)));
            LoadCorners(
                category + "Corners",
                path + "Corners",
                properties);

            // The child loop runs only for a nested property element, whose path is empty. When
            // called for attributes on an owning element, the reader must stay on that element so
            // that its own children are left for the owner's loop.
            if(!_reader.IsEmptyElement && path == "")
            {
                while(Next())
                {
                    // Codes 2 to 8 are nested pair, side and corner elements. Code 1 is the
                    // property element's own closing tag.
                    if(_bordersSymbols.ContainsKey(_reader.Name))
                    {
                        short item = _bordersSymbols[_reader.Name];
                        switch(_reader.NodeType)
                        {
                        case XmlNodeType.Element:
                            switch(item)
                            {
                            // Свойства <.Borders.Horizontal>
                            case 2:
                                // The path is empty here, so each nested element's bare attributes
                                // are read and override everything collected before.
                                LoadHorizontalBorders(
                                    category, path, properties);
                                break;
                            // Свойства <.Borders.Vertical>
                            case 3:
                                LoadVerticalBorders(
                                    category, path, properties);
                                break;
                            // Свойства <.Borders.Left>
                            case 4:
                                LoadBorder(
                                    category + "Left", path, properties);
                                break;
                            // Свойства <.Borders.Right>
                            case 5:
                                LoadBorder(
                                    category + "Right", path, properties);
                                break;
                            // Свойства <.Borders.Top>
                            case 6:
                                LoadBorder(
                                    category + "Top", path, properties);
                                break;
                            // Свойства <.Borders.Bottom>
                            case 7:
                                LoadBorder(
                                    category + "Bottom", path, properties);
                                break;
                            // Свойства <.Borders.Corners>
                            case 8:
                                LoadCorners(
                                    category + "Corners", path, properties);
                                break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            // The loop also ends when input runs out, with whatever border keys
                            // were collected so far.
                            if(item == 1)
                            {
                                return;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Загружает горизонтальные границы из XML-узла.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="path">Имя вложенного элемента.</param>
        /// <param name="properties">Коллекция свойств.</param>
        private void LoadHorizontalBorders(
            string category,
            string path,
            PropertyCollection properties)
        {
            // Both sides receive the same path, so one Horizontal element sets the Left and Right
            // pens alike.
            LoadBorder(
                category + "Left", path, properties);
            LoadBorder(
                category + "Right", path, properties);
        }

        /// <summary>
        /// Загружает вертикальные границы из XML-узла.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="path">Имя вложенного элемента.</param>
        /// <param name="properties">Коллекция свойств.</param>
        private void LoadVerticalBorders(
            string category,
            string path,
            PropertyCollection properties)
        {
            // Top and Bottom likewise share one path.
            LoadBorder(
                category + "Top", path, properties);
            LoadBorder(
                category + "Bottom", path, properties);
        }

        /// <summary>
        /// Возвращает границы из коллекции свойств.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="properties">Коллекция свойств.</param>
        private Borders GetBorders(
            string category, PropertyCollection properties)
        {
            category += ".";

            Border left = GetBorder(category + "Left", properties);
            Border right = GetBorder(category + "Right", properties);
            Border top = GetBorder(category + "Top", properties);
            Border bottom = GetBorder(category + "Bottom", properties);
            Corners corners = GetCorners(category + "Corners", properties);

            // Returns null when no side and no corners were found. Otherwise only the parts that
            // were found are assigned, and the rest keep the values a new Borders object starts
            // with.
            if(left != null || right != null ||
                top != null || bottom != null || corners != null)
            {
                Borders borders = new Borders();
                if(left != null)
                {
                    borders.Left = left;
                }
                if(right != null)
                {
                    borders.Right = right;
                }
                if(top != null)
                {
                    borders.Top = top;
                }
                if(bottom != null)
                {
                    borders.Bottom = bottom;
                }
                if(corners != null)
                {
                    borders.Corners = corners;
                }

                return borders;
            }
            return null;
        }

        /// <summary>
        /// Загружает параметры границы из массива.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="properties">Коллекция свойств.</param>
        /// <param name="values">Значения для категории.</param>
        private void LoadBorder(
            string category,
            PropertyCollection properties,
            string[] values)
        {
            // A border is stored as a pen under the side's category, so the border keys are pen
            // keys.
            LoadPen(category, properties, values);
        }

        /// <summary>
        /// Загружает параметры границы из XML-узла.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="path">Имя вложенного элемента.</param>
        /// <param name="properties">Коллекция свойств.</param>
        private void LoadBorder(
            string category,
            string path,
            PropertyCollection properties)
        {
            LoadPen(category, path, properties);
        }

        /// <summary>
        /// Возвращает границы из коллекции свойств.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="properties">Коллекция свойств.</param>
        private Border GetBorder(
            string category, PropertyCollection properties)
        {
            // A border exists only when GetPen found pen settings for that side.
            Obmevel.Graphics.Pen pen = GetPen(category, properties);
            if(pen != null)
            {
                return new Border(pen);
            }
            return null;
        }

        /// <summary>
        /// Загружает параметры углов фигур из массива.
        /// </summary>
        /// <param name="category">Категория свойства.</param>
        /// <param name="properties">Коллекция свойств.</param>
        /// <param name="values">Значения для категории.</param>
        private void LoadCorners(
            string category,
            PropertyCollection properties,
            string[] values)
        {
            // Each of the four corners receives the same token list, so one compact value
            // describes all corners alike.
            if(values == null || values.Length == 0)
            {
                return;
            }
            category += ".";

            LoadCorner(category + "TopLeft", properties, values);
            LoadCorner(category + "TopRight", properties, values);
            LoadCorner(category + "BottomLeft", properties, values);
            LoadCorner(category + "BottomRight", properties, values);
        }

        #endregion
    }
}
