// PowerPoint COM 개체 모델(Microsoft.Office.Interop.PowerPoint)의 대역(stand-in)
// PowerPoint가 없는 환경용: Program.cs가 부르는 멤버만 있고, 각 슬라이드의 텍스트를 PDF 한 페이지로 쓴다.
// 슬라이드 읽기는 DocumentFormat.OpenXml, 암호 확인과 복호화는 NPOI, PDF 쓰기는 PdfPig가 한다.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using NPOI.POIFS.Crypt;
using NPOI.POIFS.FileSystem;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using A = DocumentFormat.OpenXml.Drawing;
using Microsoft.Office.Core;

namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoFalse = 0,
        msoCTrue = 1
    }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpAlertLevel
    {
        ppAlertsNone = 1
    }

    public enum PpWindowState
    {
        ppWindowMinimized = 2
    }

    public enum PpSaveAsFileType
    {
        ppSaveAsPDF = 32
    }

    public class Application
    {
        public PpAlertLevel DisplayAlerts { get; set; }
        public ProtectedViewWindows ProtectedViewWindows { get; } = new ProtectedViewWindows();
        public Presentations Presentations { get; } = new Presentations();

        /// <summary>
        /// This stub's Quit does nothing, whereas PowerPoint's Quit closes the application.
        /// </summary>
        public void Quit()
        {
        }
    }

    public class ProtectedViewWindows
    {
        public ProtectedViewWindow Open(string FileName, string ReadPassword, MsoTriState OpenAndRepair)
        {
            return new ProtectedViewWindow(new Presentation(FileName, ReadPassword));
        }
    }

    public class ProtectedViewWindow
    {
        private readonly Presentation presentation;

        internal ProtectedViewWindow(Presentation presentation)
        {
            this.presentation = presentation;
        }

        public PpWindowState WindowState { get; set; }

        public Presentation Edit()
        {
            return presentation;
        }
    }

    public class Presentations
    {
        /// <summary>
        /// The ReadOnly, Untitled and WithWindow arguments are ignored here: the file is only read
        /// into memory and no window is opened.
        /// </summary>
        public Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow)
        {
            return new Presentation(FileName, null);
        }
    }

    public class Presentation
    {
        // 발표 순서대로 각 슬라이드의 문단들
        private readonly List<string[]> slides = new List<string[]>();

        internal Presentation(string fileName, string password)
        {
            Stream stream = new MemoryStream(File.ReadAllBytes(fileName));

            // 암호화된 문서는 OLE 복합 파일 안에 EncryptionInfo와 EncryptedPackage를 가진다
            if (POIFSFileSystem.HasPOIFSHeader(stream))
            {
                // NPOI는 NPOI.OOXML 어셈블리가 올라와야 agile 복호기를 찾는다
                _ = typeof(NPOI.POIFS.Crypt.Agile.AgileEncryptionInfoBuilder).Assembly;
                POIFSFileSystem fileSystem = new POIFSFileSystem(stream);
                Decryptor decryptor = Decryptor.GetInstance(new EncryptionInfo(fileSystem));
                if (password == null || !decryptor.VerifyPassword(password))
                {
                    throw new UnauthorizedAccessException("암호가 올바르지 않습니다: " + fileName);
                }
                stream = new MemoryStream();
                decryptor.GetDataStream(fileSystem).CopyTo(stream);
            }

            using (PresentationDocument document = PresentationDocument.Open(stream, false))
            {
                PresentationPart part = document.PresentationPart;
                foreach (var slideId in part.Presentation.SlideIdList.Elements<DocumentFormat.OpenXml.Presentation.SlideId>())
                {
                    SlidePart slide = (SlidePart)part.GetPartById(slideId.RelationshipId);
                    slides.Add(slide.Slide.Descendants<A.Paragraph>()
                        .Select(p => string.Concat(p.Descendants<A.Text>().Select(t => t.Text)))
                        .ToArray());
                }
            }
        }

        /// <summary>
        /// This stub ignores FileFormat and EmbedTrueTypeFonts. It writes one A4 PDF page per slide
        /// that holds only that slide's paragraph text in Helvetica, unlike PowerPoint, which
        /// renders each slide's layout and images.
        /// </summary>
        public void SaveAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts)
        {
            PdfDocumentBuilder builder = new PdfDocumentBuilder();
            PdfDocumentBuilder.AddedFont font = builder.AddStandard14Font(Standard14Font.Helvetica);
            foreach (string[] paragraphs in slides)
            {
                PdfPageBuilder page = builder.AddPage(PageSize.A4, false);
                double y = page.PageSize.Height - 60;
                foreach (string paragraph in paragraphs)
                {
                    page.AddText(new string(paragraph.Select(c => Writable(page, font, c)).ToArray()), 14, new PdfPoint(50, y), font);
                    y -= 20;
                }
            }
            File.WriteAllBytes(FileName, builder.Build());
        }

        // Helvetica에 없는 글자(한글 등)는 '?'로 쓴다
        private static char Writable(PdfPageBuilder page, PdfDocumentBuilder.AddedFont font, char c)
        {
            try
            {
                page.MeasureText(c.ToString(), 14, new PdfPoint(0, 0), font);
                return c;
            }
            catch (Exception)
            {
                return '?';
            }
        }

        /// <summary>
        /// This stub's Close is empty, whereas PowerPoint's Close closes the presentation.
        /// </summary>
        public void Close()
        {
        }
    }
}
