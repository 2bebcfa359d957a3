/*
 * Holds the end-user license agreement as a static array of paragraph strings plus a numeric
 * version, for other code to display. Nothing is computed here; callers read Eula.EULA and
 * Eula.version directly, with no instance needed. The array has eighteen elements in reading
 * order. Thirteen start with a section heading ended by a newline. The other five have no newline:
 * the first opens the agreement, and the rest continue the headed section just before them.
 */
namespace TruckersSlideCalc.resources
{
    /// <summary>
    /// Only static data is read from this class; no behavior depends on an instance.
    /// </summary>
    public class Eula
    {
        /// <summary>
        /// Empty constructor: every member is static, so an instance carries no state of its own.
        /// </summary>
        public Eula()
        {
        }

        /// <summary>
        /// One string per paragraph, in display order. When a heading is present it is the text
        /// before the first newline. For example, "Acceptance\nYOU ACCEPT..." gives the heading
        /// "Acceptance" and the body after the newline. Elements without a newline, such as the one
        /// starting "BRADATO makes no warranty", are body text that belongs under the previous
        /// heading ("Disclaimer of Warranties and Limitation of Liability"). A layout that treats
        /// every element as headed would wrongly promote their opening words to a title. Quotes
        /// inside the text are escaped with backslashes. One apostrophe is the typographic
        /// character rather than ASCII, which matters if the text is ever compared or re-encoded.
        /// readonly fixes only the array reference. The elements can still be assigned through an
        /// index, so any code holding the array can change what later readers see.
        /// </summary>
        public static readonly string[] EULA = new string[] {"This copy of Trucker's Slide Calc (\"the Software Product\") and any accompanying documentation or media is licensed and not sold. This Software Product is protected by copyright laws and treaties, as well as laws and treaties related to other forms of intellectual property. DorvoZa or its subsidiaries, affiliates, and suppliers (collectively \"BRADATO\") own intellectual property rights in the Software Product. The Licensee's (\"you\" or \"your\") license to download, use, copy, or change the Software Product is subject to these rights and to all the terms and conditions of this End User License Agreement (\"Agreement\").",
        "Acceptance\nYOU ACCEPT AND AGREE TO BE BOUND BY THE TERMS OF THIS AGREEMENT BY INSTALLING, USING, OR COPYING THE SOFTWARE PRODUCT. YOU MUST AGREE TO ALL OF THE TERMS OF THIS AGREEMENT. IF YOU DO NOT AGREE TO ALL OF THE TERMS OF THIS AGREEMENT, YOU MUST NOT INSTALL, USE, OR COPY THE SOFTWARE PRODUCT.",
        "License Grant\nThis Agreement entitles you to install and use the un-purchased Software Product on any number of devices as long as you do not directly or indirectly block, redirect, or alter the Software Product's advertising features. If you have purchased the Software Product, it may be installed on no more than 4 devices.",
        "Restrictions on Transfer\nWithout first obtaining the express written consent of BRADATO, you may not assign your rights and obligations under this Agreement, or redistribute, encumber, sell, rent, lease, sublicense, or otherwise transfer your rights to the Software Product.",
        "Restrictions on Use\nYou may not, and may not allow any third party to, copy, sell, license, distribute, transfer, modify, adapt, translate, prepare derivative works from, decompile, reverse engineer, disassemble or otherwise attempt to derive source code from the Software Product.",
        "Restrictions on Alteration\nYou may not modify the Software Product or create any derivative work of the Software Product or its accompanying documentation. Derivative works include but are not limited to translations. You may not alter any files or libraries in any portion of the Software Product.",
        "Restrictions on Copying\nYou may not copy any part of the Software Product except to the extent that licensed use inherently demands the creation of a temporary copy stored in computer memory and not permanently affixed on storage medium.",
        "Indemnity\nTo the maximum extent permitted by law, you agree to defend, indemnify and hold harmless BRADATO, its affiliates and their respective directors, officers, employees and agents from and against any and all claims, actions, suits or proceedings, as well as any and all losses, liabilities, damages, costs and expenses (including reasonable attorneys fees) arising out of or accruing from your use of the Software Product, including your downloading, installation, or use of the Software Product, or your violation of this Agreement.",
        "Privacy Policy\nBRADATO's Privacy Policy (located at http://dorvoza.com/slidecalc/privacy.htm) explains how The Company treats your information and protects your privacy when you use the Application. You agree to the use of your data in accordance with The Company’s privacy policies.",
        "Limited Software Product Warranty\nFor a period of 30 days from the date of shipment or from the date that you download the Software Product, as applicable, BRADATO warrants that when properly installed and used under normal conditions, the Software Product will perform substantially as advertised.",
        "Disclaimer of Warranties and Limitation of Liability\nUNLESS OTHERWISE EXPLICITLY AGREED TO IN WRITING BY BRADATO, BRADATO MAKES NO OTHER WARRANTIES, EXPRESS OR IMPLIED, IN FACT OR IN LAW, INCLUDING, BUT NOT LIMITED TO, ANY IMPLIED WARRANTIES OF MERCHANTABILITY OR FITNESS FOR A PARTICULAR PURPOSE OTHER THAN AS SET FORTH IN THIS AGREEMENT OR IN THE LIMITED WARRANTY DOCUMENTS PROVIDED WITH THE SOFTWARE PRODUCT.",
        "BRADATO makes no warranty that the Software Product will meet your requirements or operate under your specific conditions of use. BRADATO makes no warranty that operation of the Software Product will be secure, error free, or free from interruption. YOU MUST DETERMINE WHETHER THE SOFTWARE PRODUCT SUFFICIENTLY MEETS YOUR REQUIREMENTS FOR SECURITY AND UNINTERRUPTABILITY. YOU BEAR SOLE RESPONSIBILITY AND ALL LIABILITY FOR ANY LOSS INCURRED DUE TO FAILURE OF THE SOFTWARE PRODUCT TO MEET YOUR REQUIREMENTS. BRADATO WILL NOT, UNDER ANY CIRCUMSTANCES, BE RESPONSIBLE OR LIABLE FOR THE LOSS OF DATA ON ANY COMPUTER, ELECTRONIC DEVICE, OR INFORMATION STORAGE DEVICE.",
        "UNDER NO CIRCUMSTANCES SHALL BRADATO, ITS DIRECTORS, OFFICERS, EMPLOYEES OR AGENTS BE LIABLE TO YOU OR ANY OTHER PARTY FOR INDIRECT, CONSEQUENTIAL, SPECIAL, INCIDENTAL, PUNITIVE, OR EXEMPLARY DAMAGES OF ANY KIND (INCLUDING LOST REVENUES OR PROFITS OR LOSS OF BUSINESS) RESULTING FROM THIS AGREEMENT, OR FROM THE FURNISHING, PERFORMANCE, INSTALLATION, OR USE OF THE SOFTWARE PRODUCT, WHETHER DUE TO A BREACH OF CONTRACT, BREACH OF WARRANTY, OR THE NEGLIGENCE OF BRADATO OR ANY OTHER PARTY, EVEN IF BRADATO IS ADVISED BEFOREHAND OF THE POSSIBILITY OF SUCH DAMAGES. TO THE EXTENT THAT THE APPLICABLE JURISDICTION LIMITS BRADATO'S ABILITY TO DISCLAIM ANY IMPLIED WARRANTIES, THIS DISCLAIMER SHALL BE EFFECTIVE TO THE MAXIMUM EXTENT PERMITTED.",
        "Limitation of Remedies and Damages\nYour remedy for a breach of this Agreement or of any warranty included in this Agreement is the correction or replacement of the Software Product. Selection of whether to correct or replace shall be solely at the discretion of BRADATO. BRADATO reserves the right to substitute a functionally equivalent copy of the Software Product as a replacement. If BRADATO is unable to provide a replacement or substitute Software Product or corrections to the Software Product, your sole alternate remedy shall be a refund of any purchase for the Software Product exclusive of any costs for shipping and handling.",
        "Any claim must be made within the applicable warranty period. All warranties cover only defects arising under normal use and do not include malfunctions or failure resulting from misuse, abuse, neglect, alteration, problems with electrical power, acts of nature, unusual temperatures or humidity, improper installation, or damage determined by BRADATO to have been caused by you. All limited warranties on the Software Product are granted only to you and are non-transferable. You agree to indemnify and hold BRADATO harmless from all claims, judgments, liabilities, expenses, or costs arising from your breach of this Agreement and/or acts or omissions.",
        "Governing Law, Jurisdiction and Costs\nThis Agreement is governed by the laws of Utah, without regard to Utah's conflict or choice of law provisions. Notwithstanding this, you agree that BRADATO will still be allowed to apply for injunctive remedies (or an equivalent type of urgent legal relief) in any jurisdiction.",
        "In the event that BRADATO changes its location of operation, the laws governing this Agreement are subject to change to the jurisdiction of new location without notice to you and still without notice to its conflict of choice law provisions. BRADATO's location of operation can be found on the contact page of the company website.",
        "Severability\nIf any provision of this Agreement shall be held to be invalid or unenforceable, the remainder of this Agreement shall remain in full force and effect. To the extent any express or implied restrictions are not permitted by applicable laws, these express or implied restrictions shall remain in force and effect to the maximum extent permitted by such applicable laws."};

        /// <summary>
        /// Numeric version of this agreement text. As a double, 1.1 and 1.10 are the same value, so
        /// versions that differ only in trailing zeros cannot be told apart. Comparisons such as
        /// greater-than are numeric, so 1.2 counts as newer than 1.1, and 1.10 does not.
        /// </summary>
        public static readonly double version = 1.1;
    }
}
